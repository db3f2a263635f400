/*
 * Wraps a list of registry value changes, each a cRegPatch, so that all of them can be read from
 * one XML document.
 */
namespace TotalSecurityEngine.Upgrader
{
    [global::System.Serializable]
    [global::System.Xml.Serialization.XmlTypeAttribute(TypeName = "PATCH")]
    public class cPatching
    {
        private global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.cRegPatch> regPatches;

        public cPatching()
            : base()
        {
        }

        /// <summary>
        /// With no XmlElement, the list is written as an &lt;LSRegPatch&gt; wrapper holding one
        /// &lt;REGPATCH&gt; element per entry; it is null until set or deserialized.
        /// </summary>
        public global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.cRegPatch> LSRegPatch
        {
            get
            {
                global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.cRegPatch> result = regPatches;
                return result;
            }

            set
            {
                regPatches = value;
            }
        }
    }
}
