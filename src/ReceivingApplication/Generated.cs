using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

// 
// Dieser Quellcode wurde automatisch generiert von xsd, Version=4.8.3928.0.
// 

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication
{

/// <summary>
/// Ursprüngliche Klasse: Repository
/// </summary>
[XmlRoot(Namespace = "", IsNullable = false)]
[DesignerCategory("code")]
[DebuggerStepThrough()]
[GeneratedCode("xsd", "4.8.3928.0")]
[Serializable()]
[XmlType(AnonymousType=true)]
public partial class config {
    
    private configApplication[] applicationField;
    
    private sbyte versionField;

    private bool versionFieldSpecified;

    /// <remarks/>
    [XmlElement("application")]
    public configApplication[] application {
        get {
            return this.applicationField;
        }
        set {
            this.applicationField = value;
        }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public sbyte version {
        get {
            return this.versionField;
        }
        set {
            this.versionField = value;
        }
    }

    /// <remarks/>
    [XmlIgnore]
    public bool versionSpecified {
        get {
            return this.versionFieldSpecified;
        }
        set {
            this.versionFieldSpecified = value;
        }
    }
}

/// <remarks/>
[DesignerCategory("code")]
[DebuggerStepThrough()]
[GeneratedCode("xsd", "4.8.3928.0")]
[Serializable()]
[XmlType(AnonymousType=true)]
public partial class configApplication {
    
    private string displayNameField;
    
    private appIdentification identificationField;
    
    private configApplicationConfig[] configField;
    
    private string idField;

    /// <remarks/>
    public string displayName {
        get {
            return this.displayNameField;
        }
        set {
            this.displayNameField = value;
        }
    }
    
    /// <remarks/>
    public appIdentification identification {
        get {
            return this.identificationField;
        }
        set {
            this.identificationField = value;
        }
    }
    
    /// <remarks/>
    [XmlElement("config")]
    public configApplicationConfig[] config {
        get {
            return this.configField;
        }
        set {
            this.configField = value;
        }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string id {
        get {
            return this.idField;
        }
        set {
            this.idField = value;
        }
    }
}

/// <remarks/>
[DesignerCategory("code")]
[DebuggerStepThrough()]
[GeneratedCode("xsd", "4.8.3928.0")]
[Serializable()]
public partial class appIdentification {
    
    private string[] itemsField;
    
    private ItemsChoiceType[] itemsElementNameField;
    
    /// <remarks/>
    [XmlElement("windowTitle", typeof(string))]
    [XmlElement("processName", typeof(string))]
    [XmlChoiceIdentifier("ItemsElementName")]
    public string[] Items {
        get {
            return this.itemsField;
        }
        set {
            this.itemsField = value;
        }
    }
    
    /// <remarks/>
    [XmlElement("ItemsElementName")]
    [XmlIgnore()]
    public ItemsChoiceType[] ItemsElementName {
        get {
            return this.itemsElementNameField;
        }
        set {
            this.itemsElementNameField = value;
        }
    }
}

/// <remarks/>
[DesignerCategory("code")]
[DebuggerStepThrough()]
[GeneratedCode("xsd", "4.8.3928.0")]
[Serializable()]
public partial class actionSequence {
    
    private string[] itemsField;
    
    private ItemsChoiceType1[] itemsElementNameField;
    
    private string simulatorEngineField;
    
    /// <remarks/>
    [XmlElement("content", typeof(string))]
    [XmlElement("key", typeof(string))]
    [XmlElement("sendtoclipboard", typeof(string))]
    [XmlElement("wait", typeof(string), DataType = "integer")]
    [XmlChoiceIdentifier("ItemsElementName")]
    public string[] Items {
        get {
            return this.itemsField;
        }
        set {
            this.itemsField = value;
        }
    }
    
    /// <remarks/>
    [XmlElement("ItemsElementName")]
    [XmlIgnore()]
    public ItemsChoiceType1[] ItemsElementName {
        get {
            return this.itemsElementNameField;
        }
        set {
            this.itemsElementNameField = value;
        }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string simulatorEngine {
        get {
            return this.simulatorEngineField;
        }
        set {
            this.simulatorEngineField = value;
        }
    }
}

/// <remarks/>
[DesignerCategory("code")]
[DebuggerStepThrough()]
[GeneratedCode("xsd", "4.8.3928.0")]
[Serializable()]
public partial class copyOfType {
    
    private string applicationIdField;

    /// <remarks/>
    [XmlAttribute()]
    public string applicationId {
        get {
            return this.applicationIdField;
        }
        set {
            this.applicationIdField = value;
        }
    }
}

/// <remarks/>
[DesignerCategory("code")]
[DebuggerStepThrough()]
[GeneratedCode("xsd", "4.8.3928.0")]
[Serializable()]
[XmlType(AnonymousType=true)]
public partial class configApplicationConfig {
    
    private copyOfType copyOfField;
    
    private actionSequence actionsField;
    
    private string typeField;
    
    /// <remarks/>
    public copyOfType copyOf {
        get {
            return this.copyOfField;
        }
        set {
            this.copyOfField = value;
        }
    }
    
    /// <remarks/>
    public actionSequence actions {
        get {
            return this.actionsField;
        }
        set {
            this.actionsField = value;
        }
    }
    
    /// <remarks/>
    [XmlAttribute()]
    public string type {
        get {
            return this.typeField;
        }
        set {
            this.typeField = value;
        }
    }
}

}
