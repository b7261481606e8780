// Stands in for RadGrid of Telerik.Web.UI, rendering a plain table. The columns are declared in the markup under
// <MasterTableView><Columns> (GridBoundColumn: DataField; GridButtonColumn: an ImageButton when ImageUrl is set, else a
// link button, with CommandName "Select" selecting its row). DataBind renders one GridDataItem per row of DataSource,
// one cell per column in their order (an empty value renders "&nbsp;"), and raises ItemDataBound; the rows, the
// columns' Visible and the selected row are kept in view state. Selecting a row raises SelectedIndexChanged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class GridColumn
    {
        private string uniqueName;

        public GridColumn() { Visible = true; }

        public string HeaderText { get; set; }
        public bool Visible { get; set; }
        public string UniqueName { get { return uniqueName ?? DefaultUniqueName; } set { uniqueName = value; } }

        internal virtual string DefaultUniqueName { get { return ""; } }

        internal virtual void InitializeCell(TableCell cell) { }

        internal virtual void BindCell(TableCell cell, object dataItem) { }
    }

    public class GridBoundColumn : GridColumn
    {
        public string DataField { get; set; }

        internal override string DefaultUniqueName { get { return DataField ?? ""; } }

        internal override void BindCell(TableCell cell, object dataItem)
        {
            object v = DataBinder.GetPropertyValue(dataItem, DataField);
            string s = v == null || v is DBNull ? "" : v.ToString();
            cell.Text = s == "" ? "&nbsp;" : HttpUtility.HtmlEncode(s);
        }
    }

    public class GridButtonColumn : GridColumn
    {
        public string Text { get; set; }
        public string ImageUrl { get; set; }
        public string CommandName { get; set; }

        internal override void InitializeCell(TableCell cell)
        {
            // Picks an ImageButton whenever ImageUrl is set and a LinkButton otherwise, and never
            // a push button. The real GridButtonColumn picks by its ButtonType property, which
            // defaults to a link button, and uses ImageUrl only when ButtonType is ImageButton.
            IButtonControl button = string.IsNullOrEmpty(ImageUrl) ? (IButtonControl)new LinkButton() : new ImageButton { ImageUrl = ImageUrl, AlternateText = Text };
            button.Text = Text;
            button.CommandName = CommandName;
            cell.Controls.Add((Control)button);
        }
    }

    public class GridColumnCollection : List<GridColumn> { }

    public class GridTableView
    {
        private readonly GridColumnCollection columns = new GridColumnCollection();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridColumnCollection Columns { get { return columns; } }
    }

    public class GridItem : TableRow { }

    public class GridDataItem : GridItem
    {
        private readonly RadGrid grid;

        internal GridDataItem(RadGrid grid, int itemIndex)
        {
            this.grid = grid;
            ItemIndex = itemIndex;
        }

        public int ItemIndex { get; private set; }
        public object DataItem { get; internal set; }

        public TableCell this[string uniqueName]
        {
            get { return Cells[grid.MasterTableView.Columns.FindIndex(c => c.UniqueName == uniqueName)]; }
        }
    }

    public class GridItemEventArgs : EventArgs
    {
        public GridItemEventArgs(GridItem item) { Item = item; }

        public GridItem Item { get; private set; }
    }

    public delegate void GridItemEventHandler(object sender, GridItemEventArgs e);

    [ParseChildren(true)]
    public class RadGrid : CompositeDataBoundControl
    {
        private readonly GridTableView masterTableView = new GridTableView();
        private Table table;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridTableView MasterTableView { get { return masterTableView; } }

        public event GridItemEventHandler ItemDataBound;
        public event EventHandler SelectedIndexChanged;

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

        private int SelectedIndex
        {
            get { object o = ViewState["SelectedIndex"]; return o == null ? -1 : (int)o; }
            set { ViewState["SelectedIndex"] = value; }
        }

        /// <summary>
        /// Holds at most one row, because the stub keeps a single selected index. The real RadGrid
        /// can select several rows when AllowMultiRowSelection is on.
        /// </summary>
        public IList<GridItem> SelectedItems
        {
            get
            {
                EnsureChildControls();
                return table == null ? new List<GridItem>() : table.Rows.OfType<GridDataItem>().Where(i => i.ItemIndex == SelectedIndex).Cast<GridItem>().ToList();
            }
        }

        protected override void PerformDataBinding(IEnumerable data)
        {
            SelectedIndex = -1;
            base.PerformDataBinding(data);
        }

        protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
        {
            List<GridColumn> columns = masterTableView.Columns;
            table = new Table();
            Controls.Add(table);
            GridItem header = new GridItem();
            table.Rows.Add(header);
            foreach (GridColumn c in columns) header.Cells.Add(new TableHeaderCell { Text = HttpUtility.HtmlEncode(c.HeaderText) });
            int count = 0;
            if (dataSource != null)
                foreach (object dataItem in dataSource)
                {
                    GridDataItem item = new GridDataItem(this, count++);
                    table.Rows.Add(item);
                    foreach (GridColumn c in columns)
                    {
                        TableCell cell = new TableCell();
                        item.Cells.Add(cell);
                        c.InitializeCell(cell);
                        if (dataBinding) c.BindCell(cell, dataItem);
                    }
                    if (dataBinding)
                    {
                        item.DataItem = dataItem;
                        // Raised here only for data rows. The real RadGrid also raises
                        // ItemDataBound for its header and other non-data items, which is why
                        // handlers test e.Item for GridDataItem.
                        if (ItemDataBound != null) ItemDataBound(this, new GridItemEventArgs(item));
                        item.DataBind();
                    }
                }
            return count;
        }

        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            CommandEventArgs ce = args as CommandEventArgs;
            // Handles only the Select command; any other command goes on bubbling and no
            // ItemCommand event exists. The real RadGrid raises ItemCommand for every command
            // coming from its items.
            if (ce == null || ce.CommandName != "Select") return false;
            Control c = source as Control;
            while (c != null && !(c is GridDataItem)) c = c.Parent;
            if (c == null) return false;
            SelectedIndex = ((GridDataItem)c).ItemIndex;
            if (SelectedIndexChanged != null) SelectedIndexChanged(this, EventArgs.Empty);
            return true;
        }

        protected override object SaveViewState()
        {
            return new object[] { base.SaveViewState(), masterTableView.Columns.Select(c => c.Visible).ToArray() };
        }

        protected override void LoadViewState(object savedState)
        {
            object[] s = (object[])savedState;
            base.LoadViewState(s[0]);
            bool[] visible = (bool[])s[1];
            for (int i = 0; i < visible.Length && i < masterTableView.Columns.Count; i++) masterTableView.Columns[i].Visible = visible[i];
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (table != null)
                foreach (TableRow row in table.Rows)
                {
                    for (int i = 0; i < row.Cells.Count; i++) row.Cells[i].Visible = masterTableView.Columns[i].Visible;
                    if (row is GridDataItem && ((GridDataItem)row).ItemIndex == SelectedIndex) row.CssClass = "selected";
                }
            base.Render(writer);
        }
    }
}
