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

        /// <summary>Offers for registered users (ActionCenterViewModel.InitData).</summary>
        public global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.cActCenterItem> Registered { get; set; }

        /// <summary>Offers for unregistered users.</summary>
        public global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.cActCenterItem> UnRegistered { get; set; }

        /// <summary>Footer texts by name (Icon, Title, TitleDescription, Detail1..3, LeftImage).</summary>
        public global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.cActCenterText> TextList { get; set; }

        /// <summary>Risk levels; the view model picks the footer colour from them.</summary>
        public global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.cPriceDetail> ColorDetails { get; set; }
    }

    /// <summary>One named footer text of the action center.</summary>
    [global::System.Serializable]
    public class cActCenterText
    {
        public string Name { get; set; }

        public string Text { get; set; }
    }

    /// <summary>Risk shown by the action center footer.</summary>
    public enum Warning
    {
        Unknown,
        Norisk,
        Risk,
        Infected
    }
}
