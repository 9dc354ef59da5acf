/*
 * Holds an upload type and a gProj file path, both empty strings at first.
 */
using System;

namespace QiDataResultsModel.UIModels
{
    public class GProj
    {
        public String Uploadtype;
        public String gProjFilePath;
        public GProj()
        {
            Uploadtype = "";
            gProjFilePath = "";
        }
    }
}
