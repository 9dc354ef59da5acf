/*
 * Wraps a list of nonce strings, created empty so callers can add to it without null checks.
 */
using System.Collections.Generic;

namespace QiDataResultsModel.UIModels
{
    public class NonceDataModel
    {
        public List<string> nonce_data;

        public NonceDataModel()
        {
            nonce_data = new List<string>();          
        }
       
    }
}
