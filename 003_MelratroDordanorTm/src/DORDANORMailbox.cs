using System.Xml.Serialization;

namespace Melratro.Dordanor.Tm
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DORDANORMailbox {
        
        private string accountField;
        
        private string userIdField;

        private bool dotNetClientField;

        public string Account {
            get {
                return this.accountField;
            }
            set {
                this.accountField = value;
            }
        }
        
        public string UserId {
            get {
                return this.userIdField;
            }
            set {
                this.userIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DotNetClient {
            get { return dotNetClientField; }
            set { dotNetClientField = value; }
        }
    }
}
