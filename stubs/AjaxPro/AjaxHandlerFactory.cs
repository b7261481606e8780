// Stands in for the AJAX library's HTTP handler (assembly AjaxPro.2), registered in web.config for the path ajaxpro/*.ashx.
// It finds the type named in the path (<type full name>,<assembly>.ashx), makes an instance, calls the [AjaxMethod] named in
// the header X-Ajax-Method with the JSON object of arguments (by parameter name) and writes {"value":result} as JSON
// (or {"error":message}). The call runs as a page with the caller's session, so a control's Session, Request and cookies
// are the caller's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.SessionState;
using System.Web.UI;

namespace AjaxPro
{
    public class AjaxHandlerFactory : IHttpHandlerFactory
    {
        public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
        {
            string name = Path.GetFileNameWithoutExtension(context.Request.FilePath);
            Type type = Type.GetType(name, false);
            if (type == null) throw new HttpException(404, "No such type: " + name);
            return new AjaxHandler(type);
        }

        public void ReleaseHandler(IHttpHandler handler) { }
    }

    // A page (so the call has the page intrinsics and its session) that answers with the method's result as JSON.
    public class AjaxHandler : Page, IRequiresSessionState
    {
        private readonly Type type;
        private string answer;

        public AjaxHandler(Type type)
        {
            this.type = type;
        }

        internal static IEnumerable<MethodInfo> AjaxMethods(Type type)
        {
            return type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                       .Where(m => m.IsDefined(typeof(AjaxMethodAttribute), true));
        }

        protected override void OnLoad(EventArgs e)
        {
            JavaScriptSerializer json = new JavaScriptSerializer();
            Dictionary<string, object> result = new Dictionary<string, object>();
            try
            {
                string methodName = Request.Headers["X-Ajax-Method"];
                MethodInfo method = AjaxMethods(type).FirstOrDefault(m => m.Name == methodName);
                if (method == null) throw new MissingMethodException(type.FullName, methodName);
                string body = new StreamReader(Request.InputStream, Request.ContentEncoding).ReadToEnd();
                Dictionary<string, object> args = body.Trim() == "" ? null : json.Deserialize<Dictionary<string, object>>(body);
                object[] values = method.GetParameters().Select(p => Argument(json, args, p)).ToArray();
                object target = null;
                if (!method.IsStatic)
                {
                    target = Activator.CreateInstance(type);
                    Control control = target as Control;
                    if (control != null && !(control is Page)) control.Page = this;
                }
                result["value"] = method.Invoke(target, values);
            }
            catch (Exception ex)
            {
                result["error"] = (ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex).Message;
            }
            answer = json.Serialize(result);
            Response.ContentType = "application/json";
        }

        private static object Argument(JavaScriptSerializer json, Dictionary<string, object> args, ParameterInfo p)
        {
            object value;
            if (args == null || !args.TryGetValue(p.Name, out value) || value == null)
                return p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null;
            if (p.ParameterType == typeof(string) && !(value is string))
                return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            return json.ConvertToType(value, p.ParameterType);
        }

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            writer.Write(answer);
        }
    }
}
