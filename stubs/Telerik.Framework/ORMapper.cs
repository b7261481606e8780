// Stands in for the host's object-relational mapper (Nolics.ORMapper.Base): rows kept in memory by primary key.
// A Transaction collects the objects created or joined and writes them (or, after Delete, removes them) on Commit.
using System.Collections.Generic;

namespace Nolics.ORMapper.Base
{
    public abstract class OdbClass
    {
        private static Dictionary<object, OdbClass> rows = new Dictionary<object, OdbClass>();

        protected abstract object PrimaryKey { get; }
        protected bool IsDeleted { get; private set; }

        public static OdbClass LoadByPrimaryKey(object template)
        {
            OdbClass row;
            lock (rows)
                return rows.TryGetValue(((OdbClass)template).PrimaryKey, out row) ? row : null;
        }

        public void Delete()
        {
            IsDeleted = true;
        }

        protected internal virtual void Save()
        {
            lock (rows)
                if (IsDeleted)
                    rows.Remove(PrimaryKey);
                else
                    rows[PrimaryKey] = this;
        }
    }

    public class Transaction
    {
        private List<OdbClass> items = new List<OdbClass>();

        public void Create(object item)
        {
            items.Add((OdbClass)item);
        }

        public void Join(object item)
        {
            items.Add((OdbClass)item);
        }

        public void Commit()
        {
            foreach (OdbClass item in items)
                item.Save();
            items.Clear();
        }
    }
}
