namespace Melratro.Dordanor.Tm
{
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DORDANORFile {
        
        private string originalNameField;
        
        private string fileIDField;
        
        private string remoteNameField;
        
        private System.DateTime statusDateField;
        
        private int fileSizeField;
        
        private bool isCompressedField;
        
        private int compressedSizeField;

        private string compressionTypeField;
        
        private string sendAccountField;
        
        private string sendUserIDField;
        
        private string recvAccountField;
        
        private string recvUserIDField;
        
        private string classCodeField;

        private string encryptKeyField;

        public string OriginalName {
            get {
                return this.originalNameField;
            }
            set {
                this.originalNameField = value;
            }
        }
        
        public string FileID {
            get {
                return this.fileIDField;
            }
            set {
                this.fileIDField = value;
            }
        }
        
        public string RemoteName {
            get {
                return this.remoteNameField;
            }
            set {
                this.remoteNameField = value;
            }
        }
        
        public System.DateTime StatusDate {
            get {
                return this.statusDateField;
            }
            set {
                this.statusDateField = value;
            }
        }
        
        public int FileSize {
            get {
                return this.fileSizeField;
            }
            set {
                this.fileSizeField = value;
            }
        }
        
        public bool IsCompressed {
            get {
                return this.isCompressedField;
            }
            set {
                this.isCompressedField = value;
            }
        }
        
        public int CompressedSize {
            get {
                return this.compressedSizeField;
            }
            set {
                this.compressedSizeField = value;
            }
        }

        public string CompressionType {
            get {
                return this.compressionTypeField;
            }
            set {
                this.compressionTypeField = value;
            }
        }

        public string SendAccount {
            get {
                return this.sendAccountField;
            }
            set {
                this.sendAccountField = value;
            }
        }
        
        public string SendUserID {
            get {
                return this.sendUserIDField;
            }
            set {
                this.sendUserIDField = value;
            }
        }
        
        public string RecvAccount {
            get {
                return this.recvAccountField;
            }
            set {
                this.recvAccountField = value;
            }
        }
        
        public string RecvUserID {
            get {
                return this.recvUserIDField;
            }
            set {
                this.recvUserIDField = value;
            }
        }
        
        public string ClassCode {
            get {
                return this.classCodeField;
            }
            set {
                this.classCodeField = value;
            }
        }

        public string EncryptKey {
            get {
                return (this.encryptKeyField);
            }
            set {
                this.encryptKeyField = value;
            }
        }
    }
}
