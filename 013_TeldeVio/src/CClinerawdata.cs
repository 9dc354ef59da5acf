/*
 * Extends List so that OnAdd is raised, with null event args, before a list of items is appended.
 * GetRange returns its slice as this same type.
 */
using System;
using System.Collections.Generic;

namespace TeldeVio
{
    public class CClinerawdata<T> : List<T>
    {
        public event EventHandler OnAdd = null;

        public void AddRange(List<T> item)
        {

            // The handler runs before the items are added, so it still sees the old contents.
            if (OnAdd != null)
                OnAdd(this, null);

            base.AddRange(item);
        }

        public CClinerawdata<T> GetRange(int index, int count)
        {

            List<T> item = base.GetRange(index, count);

            // The copy has no OnAdd handler, so filling it raises no event.
            CClinerawdata < T> retData = new CClinerawdata<T>();
            retData.AddRange(item);
            return retData;
        }
    }
}
