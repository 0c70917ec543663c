/*
 * Keeps one sheet's rows in a list that subclasses search with Find. Load takes the given list
 * itself rather than a copy. A null list keeps the rows already held, so a failed parse leaves the
 * sheet as it was.
 */
using System.Collections;
using System.Collections.Generic;

namespace Belvolix.Model
{
    /// <summary>
    /// The rows of one sheet, enumerated in file order.
    /// </summary>
    public class DefinitionRows<T> : IEnumerable<T>
    {
        protected List<T> _rows = new List<T>();

        public void Load(List<T> rows)
        {
            if (rows != null)
            {
                _rows = rows;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
