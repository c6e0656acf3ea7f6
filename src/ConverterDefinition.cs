using System;
using System.ComponentModel;
using System.Linq;

namespace Belveza.ECM.Migration.Common {
    /// <summary>
    /// Basic definition of a document converter that needs to execute before migration i.e.
    /// a conversion of the source documents from a format to another one. Typically from a tiff 
    /// multipage document to a single page and optimized tiff for looong documents.
    /// </summary>
    [Serializable]
    public class ConverterDefinition : INotifyPropertyChanged {
        /// <summary>
        /// Get or set the unique converter identifier that will be used 
        /// to perform the conversion of this document
        /// </summary>
        public Guid? ConverterID {
            get { return _converterID; }
            // Every setter raises PropertyChanged with the property name as a literal string, so
            // renaming a property means changing that string too, or bound views stop refreshing.
            set {
                _converterID = value;
                if (PropertyChanged != null) {
                    // Raised even when the new value equals the old one.
                    PropertyChanged(this, new PropertyChangedEventArgs("ConverterID"));
                }
            }
        }

        /// <summary>
        /// Get or set an optional chain ordering for this converter
        /// </summary>
        public int? Rank {
            get { return _rank; }
            // Null means no ordering was given for this converter.
            set {
                _rank = value;
                if (PropertyChanged != null) {
                    PropertyChanged(this, new PropertyChangedEventArgs("Rank"));
                }
            }
        }

        /// <summary>
        /// Get or set the source format of the document to convert i.e. tif
        /// </summary>
        public string SourceExtension {
            get { return _sourceExtension; }
            // Stored as given. No leading dot or lower-casing is applied here, unlike
            // ContentTypeRegistry.GetExtension, which always adds a leading dot.
            set {
                _sourceExtension = value;
                if (PropertyChanged != null) {
                    PropertyChanged(this, new PropertyChangedEventArgs("SourceExtension"));
                }
            }
        }

        /// <summary>
        /// Get or set the target format of the document converted
        /// </summary>
        public string TargetExtension {
            get { return _targetExtension; }
            set {
                _targetExtension = value;
                if (PropertyChanged != null) {
                    PropertyChanged(this, new PropertyChangedEventArgs("TargetExtension"));
                }
            }
        }

        /// <summary>
        /// Notify a property changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Get or set the parameters used to give information
        /// to the converter engine i.e. the compression, etc.
        /// </summary>
        public string Parameters {
            get { return _parameters; }
            // Opaque text for the converter engine. This class never parses or checks it.
            set {
                _parameters = value;
                if (PropertyChanged != null) {
                    PropertyChanged(this, new PropertyChangedEventArgs("Parameters"));
                }
            }
        }

        /// <summary>
        /// All fields start null until they are set.
        /// </summary>
        private Guid? _converterID;
        private string _parameters;
        private int? _rank;
        private string _sourceExtension;
        private string _targetExtension;
    }

    /// <summary>
    /// Strong-typed collection of converter definitions
    /// </summary>
    [Serializable]
    public class ConverterDefinitionCollection : BindingList<ConverterDefinition> {
    }
}
