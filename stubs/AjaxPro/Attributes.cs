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

    [AttributeUsage(AttributeTargets.Method)]
    public class AjaxMethodAttribute : Attribute { }
}
