/*
 * Describes the value format of a risk or control attribute. It converts between stored string
 * values, typed objects, display text and an XML description. The base type holds an optional
 * Excel format and writes an element of the form <format type="..." excelFormat="..."/>.
 * MakeFromXml reads that XML back and picks the subclass from the type attribute. The subclasses
 * handle strings, booleans stored as "1"/"0", numbers stored as int or double depending on decimal
 * places, hyperlinks stored as "name|link", and lists stored as <value> children.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;

using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Database.ObjectData
{
	public abstract class RiskControlAttributeFormat
	{
		protected const string ElementTagFormat = "format";
        protected const string ElementTagValue = "value";
		protected const string AttributeTagType = "type";
		protected const string AttributeTagExcelFormat = "excelFormat";
		protected const string AttributeTagDecimalPlaces = "decimalPlaces";
		protected const string AttributeTypeString = "string";
		protected const string AttributeTypeBoolean = "boolean";
		protected const string AttributeTypeNumber = "number";
		protected const string AttributeTypeHyperlink = "hyperlink";
        protected const string AttributeTypeList = "list";
		/// <summary>
		/// Null means no Excel format is set. ExcelFormat then returns "", and the XML omits the
		/// attribute.
		/// </summary>
		private string excelFormat = null;


		public RiskControlAttributeFormat( string excelFormat )
		{
			this.excelFormat = excelFormat;
		}

		/// <summary>
		/// The excelFormat attribute is read only if it is present; otherwise the field stays null.
		/// </summary>
		protected RiskControlAttributeFormat( System.Xml.XmlElement xmlFormatElement )
		{
			if( xmlFormatElement.HasAttribute( AttributeTagExcelFormat ) )
				this.excelFormat = xmlFormatElement.GetAttribute( AttributeTagExcelFormat );
		}


		public string ExcelFormat
		{
			get
			{
                if (this.excelFormat != null)
				    return this.excelFormat;
                else
                    return String.Empty;
			}
		}

		/// <summary>
		/// Übersetzt einen DB-Wert in ein Object, das der Format-Type beschreibt
		/// </summary>
		public virtual object ValueToObject( string value )
		{
			return value;
		}

		/// <summary>
		/// Übersetzt ein Objekt des Format-Types in einen DB-Wert
		/// </summary>
		/// <param name="obj">Dieses Objekt muss vom Type des Formats sein</param>
		public virtual string ObjectToValue( object obj )
		{
			if( obj != null )
				return obj.ToString();
			else
				return "";
		}

		/// <summary>
		/// Übersetzt einen Wert in einen anzuzeigenden Text
		/// </summary>
		/// <param name="value">Der zu übersetztende Wert z.B. Hyperlink, Link</param>
		/// <returns>Der anzuzeigende Text z.B. der Link-Namen</returns>
		public virtual string DisplayText( string value )
		{
			return value;
		}
        
		
		public string GetXmlString()
		{
			return GetXmlElement().OuterXml;
		}
		
		/// <summary>
		/// The element is attached to a fresh document, which lets subclasses add children through
		/// its OwnerDocument.
		/// </summary>
		protected virtual XmlElement GetXmlElement()
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement xmlElement = xmlDoc.CreateElement( ElementTagFormat );
			xmlDoc.AppendChild( xmlElement );
			
			xmlElement.SetAttribute( AttributeTagType, this.XmlFormatType );
			// An empty Excel format is not written, so after a round trip through XML it comes
			// back as null. ExcelFormat still returns "" in both cases.
			if( this.excelFormat != null && this.excelFormat != string.Empty )
				xmlElement.SetAttribute( AttributeTagExcelFormat, this.excelFormat );

			return xmlElement;
		}


		/// <summary>
		/// Returns null only for null input. Malformed XML, a root element other than "format", a
		/// missing type or an unknown type all yield an AttributeFormatString with an empty Excel
		/// format. Example: &lt;format type="number" decimalPlaces="2"/&gt; yields an
		/// AttributeFormatNumber with two decimal places.
		/// </summary>
		public static RiskControlAttributeFormat MakeFromXml( string xmlString )
		{
			try
			{
				if( xmlString == null )
					return null;

				XmlDocument xmlDoc = new XmlDocument();
				// With no resolver, LoadXml does not fetch any external resources the input refers
				// to.
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml( xmlString );

				if( xmlDoc.DocumentElement != null &&
				    xmlDoc.DocumentElement.Name == RiskControlAttributeFormat.ElementTagFormat &&
				    xmlDoc.DocumentElement.HasAttribute( RiskControlAttributeFormat.AttributeTagType ) )
				{
					string AttributeType = xmlDoc.DocumentElement.GetAttribute( RiskControlAttributeFormat.AttributeTagType );
					
					if( AttributeType == RiskControlAttributeFormat.AttributeTypeString )
						return new AttributeFormatString( xmlDoc.DocumentElement );
					else if( AttributeType == RiskControlAttributeFormat.AttributeTypeBoolean )
						return new AttributeFormatBoolean( xmlDoc.DocumentElement );
					else if( AttributeType == RiskControlAttributeFormat.AttributeTypeNumber )
						return new AttributeFormatNumber( xmlDoc.DocumentElement );
					else if( AttributeType == RiskControlAttributeFormat.AttributeTypeHyperlink )
						return new AttributeFormatHyperlink( xmlDoc.DocumentElement );
					else if( AttributeType == RiskControlAttributeFormat.AttributeTypeList )
						return new AttributeFormatList( xmlDoc.DocumentElement );
				}
			}
			catch( Exception ex )
			{
				PMLogger.Instance.ErrorLog( ex );
			}
		    // This line is reached both when no type matched and after a logged exception.
		    return new AttributeFormatString(string.Empty);
		}


		public abstract string DefaultValue { get; }

		protected abstract string XmlFormatType { get; }
	}
    
	
	public class AttributeFormatString : RiskControlAttributeFormat
	{
		public AttributeFormatString( string excelFormat )
			: base( excelFormat )
		{
		}
		
		public AttributeFormatString( System.Xml.XmlElement xmlFormatElement )
			: base( xmlFormatElement )
		{
		}
		

		protected override string XmlFormatType
		{
			get { return RiskControlAttributeFormat.AttributeTypeString; }
		}

		public override string DefaultValue
		{
			get { return String.Empty; }
		}
	}

			
	public class AttributeFormatBoolean : RiskControlAttributeFormat
	{
		private const string TRUE = "1";
		private const string FALSE = "0";

		public AttributeFormatBoolean( string excelFormat )
			: base( excelFormat )
		{
		}
		
		public AttributeFormatBoolean( XmlElement xmlFormatElement )
			: base( xmlFormatElement )
		{
		}


		public override object ValueToObject( string value )
		{
			try{
				// Only exactly "1" gives true. Null, "0", "true" and any other text give false.
				if( value != null && value.Equals( TRUE ) )
					return true;
				else
					return false;
			}
			catch( Exception ex ) {
				PMLogger.Instance.ErrorLog( ex );
				return false;
			}
		}

		public override string ObjectToValue( object obj )
		{
			// Only a boxed bool true gives "1". Null, the string "true" and any other object give
			// "0".
			if( obj is bool && ((bool) obj) == true )
				return TRUE;
			else
				return FALSE;
		}


		protected override string XmlFormatType
		{
			get { return RiskControlAttributeFormat.AttributeTypeBoolean; }
		}

		public override string DefaultValue
		{
			get { return FALSE; }
		}
	}
	
	
	public class AttributeFormatNumber : RiskControlAttributeFormat
	{
		private int decimalPlaces;

		public AttributeFormatNumber( int decimalPlaces, string excelFormat )
			: base( excelFormat )
		{
			this.decimalPlaces = decimalPlaces;
		}
		
		public AttributeFormatNumber( XmlElement xmlFormatElement )
			: base( xmlFormatElement )
		{
			// A missing or unparsable decimalPlaces attribute leaves the value at 0, so values are
			// then treated as integers.
			if( xmlFormatElement.HasAttribute( RiskControlAttributeFormat.AttributeTagDecimalPlaces ) )
			{
				try
				{
					decimalPlaces = Convert.ToInt32( xmlFormatElement.GetAttribute( RiskControlAttributeFormat.AttributeTagDecimalPlaces ) );
				}
				catch( Exception ex )
				{
					PMLogger.Instance.ErrorLog( ex );
				}
			}
		}
		

		public override object ValueToObject( string value )
		{
			try{
				// With 0 decimal places "42" becomes int 42, and a text such as "1.5" fails.
				// Otherwise the text is parsed as a double. Any failure returns int 0, even when a
				// double was expected.
				if( decimalPlaces == 0 )
					return Convert.ToInt32( value, ConvertCultureInfo );
				else
					return Convert.ToDouble( value, ConvertCultureInfo );
			}
			catch( Exception ex ) {
				PMLogger.Instance.ErrorLog( ex );
			}
			return 0;
		}

		public override string ObjectToValue( object obj )
		{
			// An int is written without decimals. A double uses "F", which applies
			// NumberDecimalDigits from ConvertCultureInfo; for example, 3.14159 with 2 places
			// gives "3.14". Any other type gives "0".
			if( obj is int )
				return ((int) obj).ToString( ConvertCultureInfo );
			else if( obj is double )
				return ((double) obj).ToString( "F", ConvertCultureInfo );
			else
				return DefaultValue;
		}


		protected override string XmlFormatType
		{
			get { return RiskControlAttributeFormat.AttributeTypeNumber; }
		}

		public override string DefaultValue
		{
			get { return "0"; }
		}

		public int DecimalPlaces
		{
			get { return this.decimalPlaces; }
		}
		
		protected override XmlElement GetXmlElement()
		{
			XmlElement xmlNumber = base.GetXmlElement();
			xmlNumber.SetAttribute( RiskControlAttributeFormat.AttributeTagDecimalPlaces, this.decimalPlaces.ToString() );
			return xmlNumber;
		}


		/// <summary>
		/// A new "en" culture is built on each access, so parsing and formatting always use "." as
		/// the decimal separator regardless of the thread culture. The NumberDecimalDigits setter
		/// accepts only 0 to 99.
		/// </summary>
		private CultureInfo ConvertCultureInfo
		{
			get
			{
				CultureInfo convert = CultureInfo.CreateSpecificCulture( "en" );
				convert.NumberFormat.NumberDecimalDigits = this.decimalPlaces;
				return convert;
			}
		}
	}
		
	
	public class AttributeFormatHyperlink : RiskControlAttributeFormat
	{
		/// <summary>
		/// Values are stored as name, separator, link. GetValueFromNameAndLink builds them, and the
		/// two static getters split them.
		/// </summary>
		private const string HyperlinkSeparator = "|";

		public AttributeFormatHyperlink( string excelFormat )
			: base( excelFormat )
		{
		}
		
		public AttributeFormatHyperlink( System.Xml.XmlElement xmlFormatElement )
			: base( xmlFormatElement )
		{
		}
		

		/// <summary>
		/// The typed object for a hyperlink is its display text, not a name and link pair.
		/// </summary>
		public override object ValueToObject( string value )
		{
			return DisplayText( value );
		}

		public override string DisplayText( string value )
		{
			string name = AttributeFormatHyperlink.GetNameFromValue( value );

			if( name != null && name != string.Empty )
				return name;
			else
				return AttributeFormatHyperlink.GetLinkFromValue( value );
		}

		
		/// <summary>
		/// The split is at the last separator, so "a|b|c" gives the name "a|b". A value without a
		/// separator is returned whole by both getters.
		/// </summary>
		public static string GetNameFromValue( string value )
		{
			if( value != null && value.LastIndexOf( HyperlinkSeparator ) > -1 )
			{
				int pos = value.LastIndexOf( HyperlinkSeparator );
				if( pos > -1 )
					return value.Substring( 0, pos );
			}
			return value;
		}

		public static string GetLinkFromValue( string value )
		{
			if( value != null && value.LastIndexOf( HyperlinkSeparator ) > -1 )
			{
				int pos = value.LastIndexOf( HyperlinkSeparator );
				if( pos > -1 )
					return value.Substring( pos+1, value.Length-pos-1 );
			}
			return value;
		}

		/// <summary>
		/// The value round-trips through the getters only if the link contains no "|".
		/// </summary>
		public static string GetValueFromNameAndLink( string name, string link )
		{
			return name + HyperlinkSeparator + link;
		}
		

		protected override string XmlFormatType
		{
			get { return RiskControlAttributeFormat.AttributeTypeHyperlink; }
		}
		
		public override string DefaultValue
		{
			get { return String.Empty; }
		}
	}
    
	
	public class AttributeFormatList : RiskControlAttributeFormat
	{
		/// <summary>
		/// The XML constructor fills this initial list. The other constructor stores the caller's
		/// list reference instead, and a null list there makes DefaultValue throw.
		/// </summary>
		private List<string> allowedValues = new List<string>();

        public AttributeFormatList(List<string> allowedValues, string excelFormat)
			: base( excelFormat )
		{
			this.allowedValues = allowedValues;
		}
		
		public AttributeFormatList( System.Xml.XmlElement xmlFormatElement )
			: base( xmlFormatElement )
		{
			if( xmlFormatElement != null )
			{
                // Only direct <value> children are read, in document order, and duplicates are
                // kept.
                XmlNodeList nodes = xmlFormatElement.SelectNodes("child::"+RiskControlAttributeFormat.ElementTagValue);
				if( nodes != null ) {
					foreach( XmlNode node in nodes ) {
						allowedValues.Add( node.InnerText );
					}
				}
			}
		}
		

		public ICollection<string> AllowedValues
		{
			get { return this.allowedValues; }
		}


		protected override string XmlFormatType
		{
			get { return RiskControlAttributeFormat.AttributeTypeList; }
		}
		
		public override string DefaultValue
		{
			get
			{
                // The first allowed value is the default; an empty list gives "".
                if( allowedValues.Count > 0 )
					return allowedValues[0];
				else
					return String.Empty;
			}
		}
		
		
		/// <summary>
		/// Writes each allowed value as a &lt;value&gt; child in list order, so MakeFromXml
		/// rebuilds the same list.
		/// </summary>
		protected override XmlElement GetXmlElement()
		{
			XmlElement xmlEnum = base.GetXmlElement();
            XmlElement xmlValue = null;
            foreach (string value in allowedValues)
            {
                xmlValue = xmlEnum.OwnerDocument.CreateElement(RiskControlAttributeFormat.ElementTagValue);
                xmlValue.InnerText = value;
                xmlEnum.AppendChild(xmlValue);
            }
			return xmlEnum;
		}
	}
}
