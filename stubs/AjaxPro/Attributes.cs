// Stands in for the AJAX library's attributes (assembly AjaxPro.2): [AjaxNamespace] names the client script object of a type,
// [AjaxMethod] marks the methods the page's script may call through AjaxHandlerFactory.
using System;

namespace AjaxPro
{
    // AllowMultiple: CyleLio repeats the attribute on several parts of one partial class.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class AjaxNamespaceAttribute : Attribute
    {
        public AjaxNamespaceAttribute(string clientNamespace)
        {
            ClientNamespace = clientNamespace;
        }

        public string ClientNamespace { get; private set; }
    }

    // The session a method needs (the handler here always gives the caller's session).
    public enum HttpSessionStateRequirement { ReadWrite, Read, None }

    [AttributeUsage(AttributeTargets.Method)]
    public class AjaxMethodAttribute : Attribute
    {
        public AjaxMethodAttribute() { }

        public AjaxMethodAttribute(HttpSessionStateRequirement requireSessionState)
        {
            RequireSessionState = requireSessionState;
        }

        public HttpSessionStateRequirement RequireSessionState { get; private set; }
    }
}
