// Stands in for the AJAX library's Utility (assembly AjaxPro.2): RegisterTypeForAjax writes the client script through which
// the page calls the type's [AjaxMethod]s, IsCallback tells whether the current request is such a call.
//
// Client script: one object per registered type, named after its [AjaxNamespace] (else the type's name), with one function
// per [AjaxMethod] taking the method's parameters and an optional callback:
//   var res = ep_Tree.renameObject(id, name);                        // synchronous: res.value, or res.error
//   ep_Tree.renameObject(id, name, function (res) { ... res.value }); // asynchronous
// Each call POSTs the arguments as a JSON object (by parameter name, as text/plain: a JSON request to a page would be taken
// for a page method by the script module) to ~/ajaxpro/<type full name>,<assembly>.ashx with
// the method's name in the header X-Ajax-Method; the answer is {"value":...} or {"error":"..."}.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;

namespace AjaxPro
{
    public static class Utility
    {
        private const string CoreScript =
            "function ajaxMethodCall(url, method, args, callback) {\n" +
            "  var x = new XMLHttpRequest();\n" +
            "  x.open('POST', url, !!callback);\n" +
            "  x.setRequestHeader('Content-Type', 'text/plain; charset=utf-8');\n" +
            "  x.setRequestHeader('X-Ajax-Method', method);\n" +
            "  var result = function () { try { return JSON.parse(x.responseText); } catch (e) { return { value: null, error: x.status + ' ' + x.responseText }; } };\n" +
            "  if (callback) x.onreadystatechange = function () { if (x.readyState == 4) callback(result()); };\n" +
            "  x.send(JSON.stringify(args));\n" +
            "  return callback ? x : result();\n" +
            "}\n";

        public static bool IsCallback
        {
            get { return HttpContext.Current != null && HttpContext.Current.Handler is AjaxHandler; }
        }

        public static void RegisterTypeForAjax(Type type)
        {
            Page page = HttpContext.Current.Handler as Page;
            if (page == null) return;
            page.ClientScript.RegisterClientScriptBlock(typeof(Utility), "core", CoreScript, true);
            page.ClientScript.RegisterClientScriptBlock(typeof(Utility), type.FullName, ClientScript(type), true);
        }

        private static string ClientScript(Type type)
        {
            JavaScriptSerializer json = new JavaScriptSerializer();
            AjaxNamespaceAttribute ns = type.GetCustomAttributes(typeof(AjaxNamespaceAttribute), true).Cast<AjaxNamespaceAttribute>().FirstOrDefault();
            string url = VirtualPathUtility.ToAbsolute("~/ajaxpro/" + type.FullName + "," + type.Assembly.GetName().Name + ".ashx");
            StringBuilder sb = new StringBuilder();
            sb.Append("window[" + json.Serialize(ns != null ? ns.ClientNamespace : type.Name) + "] = {\n");
            foreach (MethodInfo m in AjaxHandler.AjaxMethods(type))
            {
                string[] names = m.GetParameters().Select(p => p.Name).ToArray();
                sb.Append("  " + m.Name + ": function (" + string.Join(", ", names.Concat(new[] { "callback" })) + ") { return ajaxMethodCall(" +
                          json.Serialize(url) + ", " + json.Serialize(m.Name) + ", {" + string.Join(", ", names.Select(n => n + ": " + n)) + "}, callback); },\n");
            }
            sb.Append("  url: " + json.Serialize(url) + "\n};\n");
            return sb.ToString();
        }
    }
}
