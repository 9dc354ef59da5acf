/*
 * Row shape for a chapter: an ID plus name and description.
 */
namespace SQLiteORM.C3Models {
    public class QiCTSChapterModel
    {
        public int ID { get; set; }
        public string CHAPTER_NAME { get; set; }
        public string CHAPTER_DESCRIPTION { get; set; }
    }
}
