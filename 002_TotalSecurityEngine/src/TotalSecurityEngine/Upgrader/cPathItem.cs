/*
 * Holds one path entry with an integer marker and a flag for an existence check, as a plain
 * XML-serializable record without logic.
 */
namespace TotalSecurityEngine.Upgrader
{
    [global::System.Serializable]
    [global::System.Xml.Serialization.XmlTypeAttribute(TypeName = "PHI")]
    public class cPathItem
    {
        private string path;

        private int isReg;

        private bool checkPathAsExists;

        public cPathItem()
            : base()
        {
        }

        public string Path
        {
            get
            {
                string result = path;
                return result;
            }

            set
            {
                path = value;
            }
        }

        /// <summary>
        /// An int rather than a bool, so the XML carries a number such as 0 or 1, and any other
        /// integer is kept as given.
        /// </summary>
        public int IsReg
        {
            get
            {
                int result = isReg;
                return result;
            }

            set
            {
                isReg = value;
            }
        }

        /// <summary>
        /// Only a stored flag; this class never checks the path itself.
        /// </summary>
        public bool CheckPathAsExists
        {
            get
            {
                bool result = checkPathAsExists;
                return result;
            }

            set
            {
                checkPathAsExists = value;
            }
        }
    }
}
