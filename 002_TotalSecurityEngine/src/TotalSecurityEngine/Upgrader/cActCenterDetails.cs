namespace TotalSecurityEngine.Upgrader
{
    /// <summary>
    /// Root list of offered products, serialized as type "ACTDetails".
    /// </summary>
    [global::System.Serializable]
    [global::System.Xml.Serialization.XmlTypeAttribute(TypeName = "ACTDetails")]
    public class cActCenterDetails
    {
        /// <summary>
        /// Null until set or deserialized; callers must check before enumerating.
        /// </summary>
        private global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.cActCenterItem> items;

        public cActCenterDetails()
            : base()
        {
        }

        public global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.cActCenterItem> LsItems
        {
            get
            {
                global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.cActCenterItem> result = items;
                return result;
            }

            set
            {
                items = value;
            }
        }
    }
}
