unit System.Xml.T;

interface

type
  TXmlDocument = System.Xml.XmlDocument;

implementation

end.
