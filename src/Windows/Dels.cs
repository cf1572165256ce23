/*
 * Two plain data holders exposing public fields, with no behaviour.
 */
using System.Collections.Generic;

namespace pelriLin.Windows {
    public class Dels {
        public bool sta = false;
    }


    public class DeleteRecords {
        public string uId;
        public List<int> ids;
    }
}
