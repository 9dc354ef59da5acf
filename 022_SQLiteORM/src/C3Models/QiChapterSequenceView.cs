/*
 * Row shape for chapter ordering; CTS_VERSION and HW_TYPE text must match enum member names.
 */
namespace SQLiteORM.C3Models { 
    public class QiChapterSequenceView
    {
        public int ID { get; set; }
        public int SEQUENCEORDER { get; set; }
        public CTS_Version CTS_VERSION { get; set; }
        public HWType HW_TYPE { get; set; }
        public string CHAPTER_NAME { get; set; }
    }
}
