// Stands in for RadTreeView of Telerik.Web.UI, rendering plain nested lists. DataBind builds the real hierarchy from
// DataSource (a DataSet's first table, a DataTable/DataView or any list) by DataFieldID/DataFieldParentID (a row whose
// parent is not found is a root) with DataTextField/DataValueField, raising NodeDataBound for each node (Node.DataItem is
// the row). The nodes, with their checked, selected and expanded state and their looks, are kept in view state.
// A node's text posts back __doPostBack(tree's UniqueID, node path) and raises NodeClick, the node becoming the selected
// one; the node path is the indexes from the root down joined by "_" ("0_2_1"). With CheckBoxes="true" each node renders a
// checkbox named the tree's UniqueID whose value is the node path; the posted ones are the checked nodes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public enum TreeNodeCheckState { Unchecked, Checked, Indeterminate }

    public class RadTreeNode : ControlItem
    {
        private readonly RadTreeNodeCollection nodes;

        public RadTreeNode()
        {
            nodes = new RadTreeNodeCollection(this);
            TrackViewState();
        }

        public RadTreeNodeCollection Nodes { get { return nodes; } }
        public RadTreeNode ParentNode { get; internal set; }
        public object DataItem { get; internal set; }
        public int Level { get { return ParentNode == null ? 0 : ParentNode.Level + 1; } }

        public string ImageUrl { get { return (string)ViewState["ImageUrl"] ?? ""; } set { ViewState["ImageUrl"] = value; } }
        public string ContextMenuID { get { return (string)ViewState["ContextMenuID"] ?? ""; } set { ViewState["ContextMenuID"] = value; } }
        public bool Checked { get { return ViewState["Checked"] != null; } set { ViewState["Checked"] = value ? (object)true : null; } }
        public bool Selected { get { return ViewState["Selected"] != null; } set { ViewState["Selected"] = value ? (object)true : null; } }
        public bool Expanded { get { return ViewState["Expanded"] != null; } set { ViewState["Expanded"] = value ? (object)true : null; } }

        // Checked; else Indeterminate when a node below is checked.
        public TreeNodeCheckState CheckState
        {
            get
            {
                if (Checked) return TreeNodeCheckState.Checked;
                return RadTreeView.AllNodes(nodes).Any(n => n.Checked) ? TreeNodeCheckState.Indeterminate : TreeNodeCheckState.Unchecked;
            }
        }

        public void ExpandParentNodes()
        {
            for (RadTreeNode p = ParentNode; p != null; p = p.ParentNode) p.Expanded = true;
        }

        internal string Path
        {
            get { string i = ((ParentNode == null ? TreeView.Nodes : ParentNode.Nodes).IndexOf(this)).ToString(); return ParentNode == null ? i : ParentNode.Path + "_" + i; }
        }

        internal RadTreeView TreeView { get; set; }

        internal object SaveState()
        {
            return new object[] { SaveViewState(), nodes.Select(n => n.SaveState()).ToArray() };
        }

        internal void LoadState(object state)
        {
            object[] s = (object[])state;
            LoadViewState(s[0]);
            foreach (object child in (object[])s[1])
            {
                RadTreeNode n = new RadTreeNode();
                nodes.Add(n);
                n.LoadState(child);
            }
        }
    }

    public class RadTreeNodeCollection : Collection<RadTreeNode>
    {
        private readonly RadTreeNode owner;
        private readonly RadTreeView tree;

        internal RadTreeNodeCollection(RadTreeNode owner) { this.owner = owner; }
        internal RadTreeNodeCollection(RadTreeView tree) { this.tree = tree; }

        protected override void InsertItem(int index, RadTreeNode item)
        {
            item.ParentNode = owner;
            item.TreeView = tree ?? owner.TreeView;
            base.InsertItem(index, item);
        }
    }

    public class RadTreeNodeEventArgs : EventArgs
    {
        public RadTreeNodeEventArgs(RadTreeNode node) { Node = node; }

        public RadTreeNode Node { get; private set; }
    }

    public delegate void RadTreeViewEventHandler(object sender, RadTreeNodeEventArgs e);

    [ParseChildren(true)]
    public class RadTreeView : WebControl, IPostBackEventHandler, IPostBackDataHandler
    {
        private readonly RadTreeNodeCollection nodes;
        private readonly List<RadTreeViewContextMenu> contextMenus = new List<RadTreeViewContextMenu>();

        public RadTreeView() : base(HtmlTextWriterTag.Div)
        {
            nodes = new RadTreeNodeCollection(this);
        }

        public RadTreeNodeCollection Nodes { get { return nodes; } }
        public List<RadTreeViewContextMenu> ContextMenus { get { return contextMenus; } }
        public object DataSource { get; set; }
        public string DataFieldID { get; set; }
        public string DataFieldParentID { get; set; }
        public string DataTextField { get; set; }
        public string DataValueField { get; set; }
        public bool CheckBoxes { get { return ViewState["CheckBoxes"] != null; } set { ViewState["CheckBoxes"] = value ? (object)true : null; } }

        public event RadTreeViewEventHandler NodeDataBound;
        public event RadTreeViewEventHandler NodeClick;

        public IList<RadTreeNode> GetAllNodes() { return AllNodes(nodes).ToList(); }

        public IList<RadTreeNode> CheckedNodes { get { return AllNodes(nodes).Where(n => n.Checked).ToList(); } }

        public string SelectedValue
        {
            get { RadTreeNode n = AllNodes(nodes).FirstOrDefault(x => x.Selected); return n == null ? "" : n.Value; }
        }

        public RadTreeNode FindNodeByValue(string value) { return AllNodes(nodes).FirstOrDefault(n => n.Value == value); }

        public void ExpandAllNodes() { foreach (RadTreeNode n in AllNodes(nodes)) n.Expanded = true; }

        public void UnselectAllNodes() { foreach (RadTreeNode n in AllNodes(nodes)) n.Selected = false; }

        internal static IEnumerable<RadTreeNode> AllNodes(IEnumerable<RadTreeNode> list)
        {
            foreach (RadTreeNode n in list)
            {
                yield return n;
                foreach (RadTreeNode c in AllNodes(n.Nodes)) yield return c;
            }
        }

        public override void DataBind()
        {
            base.DataBind();
            if (DataSource == null) return;
            IEnumerable data = DataSource is DataSet ? ((DataSet)DataSource).Tables[0].DefaultView
                             : DataSource is IListSource ? ((IListSource)DataSource).GetList() : (IEnumerable)DataSource;
            nodes.Clear();
            var bound = new List<KeyValuePair<RadTreeNode, string>>();
            var byId = new Dictionary<string, RadTreeNode>();
            foreach (object item in data)
            {
                RadTreeNode n = new RadTreeNode();
                n.DataItem = item;
                n.Text = Field(item, DataTextField);
                n.Value = Field(item, DataValueField);
                string id = Field(item, DataFieldID);
                if (id != "" && !byId.ContainsKey(id)) byId[id] = n;
                bound.Add(new KeyValuePair<RadTreeNode, string>(n, Field(item, DataFieldParentID)));
            }
            foreach (var b in bound)
            {
                RadTreeNode parent;
                if (byId.TryGetValue(b.Value, out parent) && parent != b.Key && !AllNodes(b.Key.Nodes).Contains(parent)) parent.Nodes.Add(b.Key);
                else nodes.Add(b.Key);
            }
            if (NodeDataBound != null)
                foreach (var b in bound) NodeDataBound(this, new RadTreeNodeEventArgs(b.Key));
        }

        private static string Field(object item, string field)
        {
            if (string.IsNullOrEmpty(field)) return item.ToString();
            object v = DataBinder.GetPropertyValue(item, field);
            return v == null || v is DBNull ? "" : v.ToString();
        }

        protected override object SaveViewState()
        {
            return new object[] { base.SaveViewState(), nodes.Select(n => n.SaveState()).ToArray() };
        }

        protected override void LoadViewState(object savedState)
        {
            object[] s = (object[])savedState;
            base.LoadViewState(s[0]);
            nodes.Clear();
            foreach (object state in (object[])s[1])
            {
                RadTreeNode n = new RadTreeNode();
                nodes.Add(n);
                n.LoadState(state);
            }
        }

        /// <summary>
        /// Returns false, so no change event follows a check. The library's RadTreeView has a
        /// NodeCheck event for checking a node, which this stub does not declare.
        /// </summary>
        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            string[] posted = postCollection.GetValues(UniqueID) ?? new string[0];
            foreach (RadTreeNode n in AllNodes(nodes))
                if (n.Enabled) n.Checked = posted.Contains(n.Path);
            return false;
        }

        public void RaisePostDataChangedEvent() { }

        /// <summary>
        /// A click always leaves exactly one node selected, because this stub has no
        /// MultipleSelect. The library's RadTreeView has a MultipleSelect option that lets several
        /// nodes stay selected.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            RadTreeNode node = AllNodes(nodes).FirstOrDefault(n => n.Path == eventArgument);
            if (node == null) return;
            UnselectAllNodes();
            node.Selected = true;
            if (NodeClick != null) NodeClick(this, new RadTreeNodeEventArgs(node));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (CheckBoxes && Enabled) Page.RegisterRequiresPostBack(this);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            RenderNodes(writer, nodes, true);
            foreach (RadTreeViewContextMenu menu in contextMenus) menu.RenderControl(writer);
        }

        private void RenderNodes(HtmlTextWriter writer, RadTreeNodeCollection list, bool expanded)
        {
            if (list.Count == 0) return;
            writer.Write(expanded ? "<ul>" : "<ul style=\"display:none\">");
            foreach (RadTreeNode n in list)
            {
                bool enabled = Enabled && n.Enabled;
                writer.Write(n.Selected ? "<li class=\"selected\">" : "<li>");
                if (n.Nodes.Count > 0)
                    writer.Write("<span class=\"toggle\" onclick=\"var u=this.parentNode.lastChild;u.style.display=u.style.display=='none'?'':'none';\">" + (n.Expanded ? "-" : "+") + "</span>");
                if (CheckBoxes)
                    writer.Write("<input type=\"checkbox\" name=\"" + UniqueID + "\" value=\"" + n.Path + "\"" + (n.Checked ? " checked=\"checked\"" : "") + (enabled ? "" : " disabled=\"disabled\"") + " />");
                if (n.ImageUrl != "") writer.Write("<img src=\"" + HttpUtility.HtmlAttributeEncode(n.ImageUrl) + "\" alt=\"\" />");
                if (n.ContextMenuID != "") n.Attributes["data-contextmenu"] = n.ContextMenuID;
                n.Attributes["data-value"] = n.Value;
                n.RenderBeginTag(writer);
                if (enabled) writer.Write("<a href=\"" + HttpUtility.HtmlAttributeEncode(Page.ClientScript.GetPostBackClientHyperlink(this, n.Path)) + "\">");
                writer.Write(HttpUtility.HtmlEncode(n.Text));
                if (enabled) writer.Write("</a>");
                n.RenderEndTag(writer);
                RenderNodes(writer, n.Nodes, n.Expanded);
                writer.Write("</li>");
            }
            writer.Write("</ul>");
        }
    }
}
