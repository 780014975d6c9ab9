/*
 * Holds one file name with a renamed counterpart, as plain mutable values with no checks on
 * either.
 */
namespace RalviDor
{
    public class DropFilesToDeleteList
    {
        private string wfFilename;

        public string WFFilename
        {
            get { return wfFilename; }
            set { wfFilename = value; }
        }

        private string wfRenamedFilename;

        public string WFRenamedFilename
        {
            get { return wfRenamedFilename; }
            set { wfRenamedFilename = value; }
        }
    }
}
