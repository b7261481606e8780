/*
 * Holds a named right with a display title and an integer value, as plain settable properties with
 * no checks.
 */
namespace Telerik.Security {
	public class Right {
		public Right(string name){
			_name = name;
		}

		private string _name;
		public string Name {
			get {
				return _name;
			}
			set {
				_name = value;
			}
		}

		private string _title;
		public string Title {
			get {
				return _title;
			}
			set {
				_title = value;
			}
		}

		private int _value;
		public int Value {
			get {
				return _value;
			}
			set {
				_value = value;
			}
		}
	}
}
