/*
 * Event data holding a return value and an optional exception, both fixed at construction;
 * ExceptionHandled is the only writable member, so a handler can mark the exception as dealt with.
 */
using System;

namespace Telerik.Security.WebControls {
    public class UsersDataSourceStatusEventArgs : EventArgs {

        /// <summary>
        /// Passes no exception, so Exception reads null.
        /// </summary>
        public UsersDataSourceStatusEventArgs(object returnValue) : this(returnValue, null) { }

        public UsersDataSourceStatusEventArgs(object returnValue, Exception exception) {
            this._returnValue = returnValue;
            this._exception = exception;
        }

        private Exception _exception;
        public Exception Exception {
            get {
                return this._exception;
            }
        }

        /// <summary>
        /// Stays false until a handler sets it.
        /// </summary>
        private bool _exceptionHandled;
        public bool ExceptionHandled {
            get {
                return this._exceptionHandled;
            }
            set {
                this._exceptionHandled = value;
            }
        }

        private object _returnValue;
        public object ReturnValue {
            get {
                return this._returnValue;
            }
        }
    }
}
