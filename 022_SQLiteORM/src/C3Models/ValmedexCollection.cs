using System.Collections.Generic;
namespace SQLiteORM.C3Models
{
    public class ValmedexCollection {
        /// <summary>
        /// A value that is not a JSON array is read as a list split on commas or "|".
        /// </summary>
        public List<int> ValmedexApplicability { get; set; }
    }
}
