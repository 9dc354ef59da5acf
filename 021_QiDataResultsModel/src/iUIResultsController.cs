/*
 * Declares calls returning test results as a poll model and test status as a string-to-string
 * dictionary.
 */
using QiDataResultsModel.Models;
using System.Collections.Generic;


namespace QiDataResultsModel

{
    public interface iUIResultsController
    {
        TestExecutionPollModel GetTestResults();
        Dictionary<string, string> GetTestStatus();
        
    }
    }
