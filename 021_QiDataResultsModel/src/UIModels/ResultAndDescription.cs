/*
 * Holds a pass/fail string, a description, a project name and an ESDF verification response; the
 * constructor sets empty strings and creates a new response object.
 */
using System;

namespace QiDataResultsModel.UIModels
{
    public class ResultAndDescription
    {
        public String passOrFail;
        public String description;
        public String projectName;
        public VerifyESDFResponse ESDFResponse;

        public ResultAndDescription()
        {
            this.passOrFail = "";
            this.description = "";
            this.projectName = "";
            this.ESDFResponse = new VerifyESDFResponse();
        }   
    }
}
