using System.Collections.Generic;
namespace SQLiteORM.C3Models
{
    public class ValmedexCollection {
        /// <summary>
        /// The value must hold "|" and use commas between numbers to be read as a list.
        /// </summary>
        public List<int> ValmedexApplicability { get; set; }
    }
}
