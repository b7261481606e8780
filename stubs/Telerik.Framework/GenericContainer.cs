// Stands in for the host's template container (Telerik.Cms.Web.UI.GenericContainer): a naming container that a
// control instantiates its template in, finds the template's controls by ID and type, and raises Command for the
// commands its buttons bubble up.
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Cms.Web.UI
{
    public class GenericContainer<TOwner> : Control, INamingContainer where TOwner : Control
    {
        private bool recursive;

        public GenericContainer(TOwner owner) : this(owner, false) { }

        // recursive: FindControls also looks inside nested controls, not only at the container's own children.
        public GenericContainer(TOwner owner, bool recursive)
        {
            this.recursive = recursive;
        }

        public event CommandEventHandler Command;

        public Control FindControl(Type requiredType, string id, bool required)
        {
            Control control = FindControl(id);
            if (control != null && !requiredType.IsInstanceOfType(control))
                control = null;
            if (control == null && required)
                throw new HttpException(String.Format("{0} needs a control {1} with ID \"{2}\" in its template.", GetType().FullName, requiredType.FullName, id));
            return control;
        }

        public T FindOptionalControl<T>(string id) where T : class
        {
            return FindControl(typeof(T), id, false) as T;
        }

        public T FindRequiredControl<T>(string id) where T : class
        {
            return FindControl(typeof(T), id, true) as T;
        }

        public Dictionary<string, Control> FindControls<T>()
        {
            Dictionary<string, Control> found = new Dictionary<string, Control>();
            Collect<T>(this, found);
            return found;
        }

        private void Collect<T>(Control parent, Dictionary<string, Control> found)
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T && child.ID != null)
                    found[child.ID] = child;
                if (recursive)
                    Collect<T>(child, found);
            }
        }

        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            CommandEventArgs e = args as CommandEventArgs;
            if (e == null || Command == null)
                return false;
            Command(source, e);
            return true;
        }
    }
}
