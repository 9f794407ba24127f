/*
 * Reads and writes object properties as XML. In the two write modes it streams attributes and
 * nested elements through an XmlTextWriter into one open "Root" element, either in memory or in a
 * file. In the two read modes it loads an XmlDocument and looks values up on `root`, which acts as
 * a cursor over the current element. Simple values become attributes, while IBaseObject, Font,
 * PointF, RectangleF and Image values become child elements. Nested readers move `root` to the
 * child and restore it afterwards. The constructor picks Clear or Parse from the mode, and a
 * writer must end with Close before its text is complete.
 */
namespace GALDALOR.Instruments.Common
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Windows.Forms;
	using System.Xml;
	using System.ComponentModel;
	using System.ComponentModel.Design;

	public class XMLPersist 
	{
		/// <summary>
		/// Set once by the constructor; Parse uses it to tell a file path from XML text, and Close
		/// uses it to decide whether there is a writer to finish.
		/// </summary>
		XMLMode Mode;
		/// <summary>
		/// Only created in the write modes, so AddValue and the indexer setters work only on a
		/// writer.
		/// </summary>
		internal XmlTextWriter xwriter;
		/// <summary>
		/// A StringWriter for StringWrite and a StreamWriter for FileWrite; it is the sink under
		/// xwriter.
		/// </summary>
		TextWriter sw;

		internal XmlDocument xdoc;
		/// <summary>
		/// The element whose attributes every getter reads; Font, PointF, RectangleF, Image and
		/// IBaseObject reads swap it to a child element and put it back.
		/// </summary>
		internal XmlElement root;

		/// <summary>
		/// Value is a file name in the file modes and XML text in StringRead; StringWrite ignores
		/// it.
		/// </summary>
		public XMLPersist(XMLMode mode , string Value)
		{
			Mode = mode;
			switch(Mode)
			{
				case XMLMode.FileWrite: Clear(Value);
					break;
				case XMLMode.FileRead: Parse(Value);
					break;
				case XMLMode.StringWrite: Clear();
					break;
				case XMLMode.StringRead: Parse(Value);
					break;
			}
		}

		/// <summary>
		/// Leaves "Root" open, so the AddValue calls that follow put their attributes and children
		/// on it until Close ends the document.
		/// </summary>
		public void Clear()
		{
			DataString = "";
			sw = new StringWriter();
			xwriter = new XmlTextWriter(sw);
			xwriter.Formatting = Formatting.Indented;
			xwriter.WriteStartDocument();
			xwriter.WriteStartElement("Root");
		}

		/// <summary>
		/// Same as the in-memory Clear, but StreamWriter creates the file or overwrites an existing
		/// one.
		/// </summary>
		public void Clear(string FileName)
		{
			DataString = "";
			sw = new StreamWriter(FileName);
			xwriter = new XmlTextWriter(sw);
			xwriter.Formatting = Formatting.Indented;
			xwriter.WriteStartDocument();
			xwriter.WriteStartElement("Root");
		}

		/// <summary>
		/// For StringWrite, read this after Close; before that, the XmlTextWriter may still hold
		/// unflushed output.
		/// </summary>
		public string DataString 
		{
			get
			{ 
				return sw.ToString();
			}
			set
			{
			}
		}


		/// <summary>
		/// The resolver is set to null so that loading fetches no external DTDs or entities;
		/// afterwards root is the document element, such as the "Root" that Clear writes.
		/// </summary>
		public void Parse(string DataString)
		{
			xdoc = new XmlDocument();
			xdoc.XmlResolver = null;
			if(Mode == XMLMode.FileRead)
			{
				xdoc.Load(DataString);
			}
			else
			{
				xdoc.LoadXml(DataString);
			}
 			root = xdoc.DocumentElement;
		}


		/// <summary>
		/// WriteEndDocument closes every element still open, including Root; closing xwriter also
		/// closes sw, which finishes a file in FileWrite.
		/// </summary>
		public void Close() 
		{
			switch(Mode)
			{
				case XMLMode.FileRead:
				case XMLMode.StringRead:
					break;
				case XMLMode.FileWrite:
				case XMLMode.StringWrite:
					xwriter.WriteEndDocument();
					xwriter.Flush();
					xwriter.Close();
					break;
			}

		}

		
		/// <summary>
		/// A null value writes nothing, so a later read falls back to its default. Attributes go on
		/// the element that is open now. Because an XmlWriter accepts attributes only before an
		/// element's content, a caller must write every attribute value of a parent before any
		/// value that opens a child element.
		/// </summary>
		public void AddValue(string Name , object Value) 
		{
			if(Value == null) 
			{
				return;
			}

			if(Value is IBaseObject) 
			{
				xwriter.WriteStartElement(Name);
				IBaseObject ibo = (IBaseObject)Value; 
				ibo.WriteXML(this);
				xwriter.WriteEndElement();
			}
			else if(Value is Color) 
			{
				// A colour is stored as its signed ARGB integer; for example, opaque white is
				// written as "-1". The colour name is not kept.
				xwriter.WriteAttributeString(Name , ((Color)Value).ToArgb().ToString());
			}
			else if(Value is Image)
			{
				Image image = (Image)Value;
				xwriter.WriteStartElement(Name);
				MemoryStream stream = new MemoryStream();
				// The encoder depends on the pixel format: 32bpp RGB is saved as JPEG, 8bpp
				// indexed as GIF and 32bpp ARGB as TIFF; any other format is saved as BMP.
				switch (image.PixelFormat) 
				{
					case PixelFormat.Format32bppRgb : image.Save(stream, ImageFormat.Jpeg);   break;
					case PixelFormat.Format8bppIndexed : image.Save(stream, ImageFormat.Gif);    break;
					case PixelFormat.Format32bppArgb   : image.Save(stream, ImageFormat.Tiff);     break;
					default : image.Save(stream, ImageFormat.Bmp);    break;
				}
            
				long size = stream.Length;
				// Size is an attribute of the image element, so it must come before the Base64
				// child; the reader uses it to decide how many bytes to decode.
				AddValue("Size" , size);
            
				xwriter.WriteStartElement("Base64");
				// GetBuffer can be longer than the data, so only the first stream.Length bytes are
				// encoded.
				xwriter.WriteBase64(stream.GetBuffer(), 0, (int)stream.Length);
				xwriter.WriteEndElement();
				xwriter.WriteEndElement();
			}
			else if(Value is Font) 
			{
				xwriter.WriteStartElement(Name);

				Font font = (Font)Value;
				// Font fields are written with fixed defaults, so a regular, non-underlined Arial
				// font writes only its Size attribute.
				AddValue("Name" , font.Name , "Arial");
				AddValue("Size" , font.Size , 0.1f);
				AddValue("Bold" , font.Bold , false);
				AddValue("Italic" , font.Italic , false);
				AddValue("Strikeout" , font.Strikeout , false);
				AddValue("Underline" , font.Underline , false);
				xwriter.WriteEndElement();
			}
			else if(Value is PointF) 
			{
				xwriter.WriteStartElement(Name);

				PointF point = (PointF)Value;
				AddValue("X" , point.X);
				AddValue("Y" , point.Y);
 
				xwriter.WriteEndElement();
			}
			else if(Value is RectangleF) 
			{
				xwriter.WriteStartElement(Name);

				RectangleF rect = (RectangleF)Value;
				AddValue("X" , rect.X);
				AddValue("Y" , rect.Y);  
				AddValue("Width" , rect.Width);
				AddValue("Height" , rect.Height); 
 
				xwriter.WriteEndElement();
			}
			else
			{
				// Floating-point values are written in round-trip form, so they read back exactly.
				xwriter.WriteAttributeString(Name , (Value is float || Value is double) ? ((IFormattable)Value).ToString("R", null) : Value.ToString());
			}
		}

		/// <summary>
		/// Nothing is written when Value.Equals(Default) is true, so the reader must pass the same
		/// default to get the value back. For example, AddValue("Width", 5f, 5f) writes nothing,
		/// and GetValue("Width", ref w, 5f) then leaves w unchanged and returns 5.
		/// </summary>
		public void AddValue(string Name , object Value , object Default) 
		{
			if(Value == null || Value.Equals(Default)) 
			{
				return;
			}
			if(Value is IBaseObject) 
			{
				xwriter.WriteStartElement(Name);
				IBaseObject ibo = (IBaseObject)Value; 
				ibo.WriteXML(this);
				xwriter.WriteEndElement();
			}
			else if(Value is Color) 
			{
				Color def = (Color)Default;
				Color col = (Color)Value;

				// This branch is reached when Equals has already said the colours differ, and
				// Equals also compares names. A named colour and an unnamed colour with the same
				// ARGB value therefore still write nothing here.
				if(def.ToArgb() != col.ToArgb()) 
				{
					xwriter.WriteAttributeString(Name , col.ToArgb().ToString());
				}

			}
			else if(Value is Font) 
			{
				xwriter.WriteStartElement(Name);
				Font font = (Font)Value;
				Font def = (Font)Default;
				AddValue("Name" , font.Name , "Arial");
				AddValue("Size" , font.Size , 0.1f);
				AddValue("Bold" , font.Bold , false);
				AddValue("Italic" , font.Italic , false );
				AddValue("Strikeout" , font.Strikeout ,  false);
				AddValue("Underline" , font.Underline ,  false);
 
				xwriter.WriteEndElement();
			}
			else if(Value is PointF) 
			{
				xwriter.WriteStartElement(Name);
				PointF point = (PointF)Value;
				// If both coordinates matched, the Equals check above has already returned; so
				// when the element is written, only the coordinates that differ from the default
				// appear in it.
				PointF def = (PointF)Default;
				AddValue("X" , point.X , def.X);
				AddValue("Y" , point.Y , def.Y);
				xwriter.WriteEndElement();
			}
			else if(Value is RectangleF) 
			{
				xwriter.WriteStartElement(Name);
				RectangleF rect = (RectangleF)Value;
				RectangleF def = (RectangleF)Default;
				AddValue("X" , rect.X , def.X);
				AddValue("Y" , rect.Y , def.Y);  
				AddValue("Width" , rect.Width , def.Width);
				AddValue("Height" , rect.Height , def.Height);  
				xwriter.WriteEndElement();
			}
			else if(Value is Image)
			{
				// Images go to the writer without a default once the Equals check above has
				// passed.
				AddValue(Name , Value);
			}
			else
			{
				try
				{
					xwriter.WriteAttributeString(Name , (Value is float || Value is double) ? ((IFormattable)Value).ToString("R", null) : Value.ToString());
				}
				catch(Exception e)
				{
					MessageBox.Show("Boom " + Value.GetType().ToString() + " " + Name + " : " + Value.ToString());
					throw e;
				}
			}

		}


	
		/// <summary>
		/// The attribute is read from the current root. If it is missing, Attributes[Name] is null
		/// and the exception is swallowed, so the ref argument keeps whatever the caller put in it.
		/// </summary>
		public bool GetValue(string Name , ref bool Value , bool Default) 
		{
			try
			{
				string sval = root.Attributes[Name].Value;
				if(sval != null)
				{
					Value = bool.Parse(sval);
				}
			}
			catch
			{}
			return Default;
			
		}


		/// <summary>
		/// Returns the parsed value, or Default on any failure; for example, "70000" overflows
		/// Int16, so Value is left unchanged and Default is returned.
		/// </summary>
		public Int16 GetValue(string Name , ref Int16 Value , Int16 Default) 
		{
			try
			{
				string sval = root.Attributes[Name].Value;
				if(sval != null)
				{
					Value = Int16.Parse(sval);
					return Value;
				}
			}
			catch
			{}
			return Default;
			
		}
		
		public Int32 GetValue(string Name , ref Int32 Value , Int32 Default) 
		{
			try
			{
				string sval = root.Attributes[Name].Value;
				if(sval != null)
				{
					Value = Int32.Parse(sval);
					return Value;
				}
			}
			catch
			{}
			return Default;
			
		}

		public Int64 GetValue(string Name , ref Int64 Value , Int64 Default) 
		{
			try
			{
				string sval = root.Attributes[Name].Value;
				if(sval != null)
				{
					Value = Int64.Parse(sval);
					return Value;
				}
			}
			catch
			{}
			return Default;
		}

		/// <summary>
		/// The writer formats floats with "R" and a null provider, which means the current culture,
		/// and Parse here also uses the current culture; the text round-trips when it is read under
		/// the same culture.
		/// </summary>
		public float GetValue(string Name , ref float Value , float Default) 
		{
			try
			{
				string sval = root.Attributes[Name].Value;
				if(sval != null)
				{
					Value = float.Parse(sval);
					return Value;
				}
			}
			catch
			{}
			return Default;
			
		}

		public Double GetValue(string Name , ref Double Value , Double Default) 
		{
			try
			{
				string sval = root.Attributes[Name].Value;
				if(sval != null)
				{
					Value = Double.Parse(sval);
					return Value;
				}
			}
			catch
			{}
			return Default;
			
		}

		/// <summary>
		/// An attribute that is present but empty yields ""; a missing attribute leaves Value
		/// unchanged and returns Default.
		/// </summary>
		public string GetValue(string Name , ref string Value , string Default) 
		{
			try
			{
				Value = root.Attributes[Name].Value;
				return Value;
			}
			catch
			{}
			return Default;
		}
	
		
		/// <summary>
		/// Reverses the ARGB integer form that AddValue writes for colours.
		/// </summary>
		public Color GetValue(string Name , ref Color Value , Color Default) 
		{
			try
			{
				string sval = root.Attributes[Name].Value;
				if(sval != null)
				{
					Value = Color.FromArgb(Int32.Parse(sval));
					return Value;
				}
			}
			catch
			{}
			return Default;
		}
		


		/// <summary>
		/// If the child element is missing, root becomes null and every nested read fails silently.
		/// fsize then stays 0, the Font constructor throws, and the inner catch leaves Value
		/// unchanged. root is restored in every case.
		/// </summary>
		public Font GetValue(string Name , ref Font Value , Font Default) 
		{
			try
			{
				XmlElement sroot = root;

				try
				{
					// Only the first child element with this name is used, not one nested deeper.
					root = root[Name];

					string fname = "Arial";
					GetValue("Name" , ref fname , "Arial");

					float fsize = 0.0f;
					GetValue("Size" , ref fsize , 0.1f);

					FontStyle fstyle = FontStyle.Regular;

					bool bold = false;
					GetValue("Bold" , ref bold , false);            
					if(bold) fstyle = fstyle | FontStyle.Bold;

					bool italic = false;
					GetValue("Italic" , ref italic , false);       
					if(italic) fstyle = fstyle | FontStyle.Italic;

					bool strikeout = false; 
					GetValue("Strikeout" , ref strikeout , false);   
					if(strikeout) fstyle = fstyle | FontStyle.Strikeout;

					bool underline = false;
					GetValue("Underline" , ref underline , false);     
					if(underline) fstyle = fstyle  | FontStyle.Underline;

					Value = new Font(fname , fsize , fstyle);
				}
				catch
				{} 
				root = sroot;
			}
			catch
			{}
			return Default;

		}
		

		/// <summary>
		/// Value is first reset to Default, so any coordinate that is missing falls back on its
		/// own. For example, Default (1,2) and an element holding only X="3" give (3,2).
		/// </summary>
		public PointF GetValue(string Name , ref PointF Value , PointF Default) 
		{

			Value.X = Default.X;
			Value.Y = Default.Y;

			try
			{
				
				XmlElement sroot = root;

				try
				{

					root = root[Name];

					float valX = Default.X;
					GetValue("X" , ref valX , Default.X);
					Value.X = valX;

					float valY = Default.Y;
					GetValue("Y" , ref valY , Default.Y);
					Value.Y = valY;
				}
				catch
				{} 

				root = sroot;

			}
			catch
			{}
			return Value;

		}

		/// <summary>
		/// Each field falls back to Default independently, in the same way as the PointF reader.
		/// </summary>
		public RectangleF GetValue(string Name , ref RectangleF Value , RectangleF Default) 
		{

			Value.X      = Default.X;
			Value.Y      = Default.Y;
			Value.Width  = Default.Width;
			Value.Height = Default.Height;
	
			try
			{
				XmlElement sroot = root;
				try
				{	
					root = root[Name];

					float valX = Default.X;
					GetValue("X" , ref valX , Default.X);
					Value.X = valX;

					float valY = Default.Y;
					GetValue("Y" , ref valY , Default.Y);
					Value.Y = valY;

					float valWidth = Default.Width;
					GetValue("Width" , ref valWidth , Default.Width);
					Value.Width = valWidth;

					float valHeight = Default.Height;
					GetValue("Height" , ref valHeight , Default.Height);
					Value.Height = valHeight;
				}
				catch(Exception )
				{} 

				root = sroot;
			}
			catch(Exception )
			{}
			return Value;

		}


		/// <summary>
		/// Size 0 or a missing Size attribute leaves Value unchanged. Otherwise the Base64 child's
		/// OuterXml is re-read with an XmlTextReader, because ReadBase64 needs a reader positioned
		/// on that element; Read() places it there.
		/// </summary>
		public Image GetValue(string Name , ref Image Value , Image Default) 
		{
			try
			{
				XmlElement sroot = root;
				try
				{
					root = root[Name];
					long size = 0;
					GetValue("Size" , ref size , 0);
					if(size > 0) 
					{
                    
						root = root["Base64"];
						byte[] bytes = new Byte[size + 10];

						TextReader sr = new StringReader(root.OuterXml);
						XmlTextReader xr = new XmlTextReader(sr);
						xr.Read();
						xr.ReadBase64(bytes, 0, (int)size);

						// The stream is limited to the decoded size and is not disposed, which
						// Image.FromStream needs for as long as the image lives.
						MemoryStream stream = new MemoryStream(bytes, 0, (int)size);

						Value = Image.FromStream(stream);
					}
				}
				catch(Exception )
				{} 
		
				root = sroot;
			}
			catch(Exception )
			{}
			return Default;

		}


		/// <summary>
		/// Value only supplies the enum type. The converter parses the names that ToString wrote,
		/// including comma-separated flag lists; a missing attribute or an unknown name returns
		/// Default.
		/// </summary>
		public Enum GetValue(string Name , Enum Value , Enum Default) 
		{
			try
			{
				string sval = root.Attributes[Name].Value;
				EnumConverter econv = new EnumConverter(Value.GetType());
				return (Enum)econv.ConvertFromString(sval);
			}
			catch
			{}
			return Default;
		}

		/// <summary>
		/// The runtime type of the sample Value chooses the parser. An IBaseObject is filled in
		/// place through ReadXML, with root moved to its child element, so the caller keeps its own
		/// reference.
		/// </summary>
		public object GetValue(string Name , object Value) 
		{
			if(Value == null)
			{
				return null;
			}

			if(Value is IBaseObject) 
			{
				XmlElement sroot = root;
				try
				{
					// If there is no such child, root becomes null, and ReadXML's own reads fall
					// back to their defaults.
					root = root[Name];
					IBaseObject ibo = (IBaseObject)Value; 
					ibo.ReadXML(this);
				
				}
				catch
				{} 
		
				root = sroot;
			}
			else 
			{
				try
				{
					// A font is written as a child element, so it is read through the Font overload.
					if(Value is Font)
					{
						Font font = null;
						GetValue(Name , ref font , null);
						if(font != null) return font;
					}
					string sval = root.Attributes[Name].Value;
					if(sval == null) 
					{
						return null;
					}
					if(Value is bool)
					{
						return bool.Parse(sval);
					}
					if(Value is Int16) 
					{
						return Int16.Parse(sval);
					}
					if(Value is Int32) 
					{
						return Int32.Parse(sval);
					}
					if(Value is Int64) 
					{
						return Int64.Parse(sval);
					}
					if(Value is Double)
					{
						return Double.Parse(sval);
					}
					if(Value is float) 
					{
						return float.Parse(sval);
					}
					if(Value is Enum) 
					{
						EnumConverter econv = new EnumConverter(Value.GetType());
						return (Enum)econv.ConvertFromString(sval);
					}
					if(Value is Color) 
					{
						ColorConverter econv = new ColorConverter();
						return (Color)econv.ConvertFromString(sval);
					}
					if(Value is Font) 
					{
						FontConverter econv = new FontConverter();
						return (Font)econv.ConvertFromString(sval);
					}
					if(Value is String)
					{
						return sval;
					}
					return sval;
				}
				catch
				{}
			}
			return "";


		}

		/// <summary>
		/// The indexer getters read the current root like GetValue. The setters write only when the
		/// value differs from the default, so reading with the same default gets the value back;
		/// for example, after p["Count", 0] = 0 writes nothing, p["Count", 0] still returns 0.
		/// </summary>
		public int this[string Name, int Default]
		{
			get
			{
				try
				{
					string sval = root.Attributes[Name].Value;
					if(sval != null)
					{
						return Int32.Parse(sval);
					}
				}
				catch
				{}
				return Default;
			}
			set 
			{
				if(value != Default) 
				{
					xwriter.WriteAttributeString(Name , Convert.ToString(value));
				}
			}
		}

		public bool this[string Name, bool Default]
		{
			get
			{
				try
				{
					string sval = root.Attributes[Name].Value;
					if(sval != null)
					{
						return bool.Parse(sval);
					}
				}
				catch
				{}
				return Default;
			
				
			}
			set 
			{
				if(value != Default) 
				{
					xwriter.WriteAttributeString(Name , Convert.ToString(value));
				}
			}
		}

		public string this[string Name, string Default]
		{
			get
			{
				try
				{
					string sval = root.Attributes[Name].Value;
					if(sval != null)
					{
						return sval;
					}
				}
				catch
				{}
				return Default;
			}
			set 
			{
				if(value != Default) 
				{
					xwriter.WriteAttributeString(Name , value);
				}
			}
		}

		public float this[string Name, float Default]
		{
			get
			{
				try
				{
					string sval = root.Attributes[Name].Value;
					if(sval != null)
					{
						return float.Parse(sval);
					}
				}
				catch
				{}
				return Default;
			}
			set 
			{
				if(value != Default) 
				{
					xwriter.WriteAttributeString(Name , Convert.ToString(value));
				}
			}
		}

		public Double this[string Name, Double Default]
		{
			get
			{
				try
				{
					string sval = root.Attributes[Name].Value;
					if(sval != null)
					{
						return Double.Parse(sval);
					}
				}
				catch
				{}
				return Default;
			}
			set 
			{
				if(value != Default) 
				{
					xwriter.WriteAttributeString(Name , Convert.ToString(value));
				}
			}
		}
		 

		public Int16 this[string Name, Int16 Default]
		{
			get
			{
				try
				{
					string sval = root.Attributes[Name].Value;
					if(sval != null)
					{
						return Int16.Parse(sval);
					}
				}
				catch
				{}
				return Default;
			}
			set 
			{
				if(value != Default) 
				{
					xwriter.WriteAttributeString(Name , Convert.ToString(value));
				}
			}
		}


		public Int64 this[string Name, Int64 Default]
		{
			get
			{
				try
				{
					string sval = root.Attributes[Name].Value;
					if(sval != null)
					{
						return Int64.Parse(sval);
					}
				}
				catch
				{}
				
				return Default;
			}
			set 
			{
				if(value != Default) 
				{
					xwriter.WriteAttributeString(Name , Convert.ToString(value));
				}
			}
		}


		public Color this[string Name, Color Default]
		{
			get
			{
				try
				{
					string sval = root.Attributes[Name].Value;
					if(sval != null)
					{
						return Color.FromArgb(Int32.Parse(sval));
					}
				}
				catch
				{}
				return Default;
			}
			set 
			{
				// Colours are compared by ARGB value, so a named colour and an unnamed colour with
				// the same value count as equal and are not written.
				if(Default.ToArgb() != value.ToArgb()) 
				{
					xwriter.WriteAttributeString(Name , value.ToArgb().ToString());
				}
			}
		}


		/// <summary>
		/// Unlike the other indexers, this setter always writes, and the getter returns "" when the
		/// attribute is missing.
		/// </summary>
		public string this[string Name]
		{
			get
			{
				try
				{
					string sval = root.Attributes[Name].Value;
					if(sval != null)
					{
						return sval;
					}
				}
				catch
				{}
				return "";
			}
			set 
			{
				xwriter.WriteAttributeString(Name , value); 
			}
		}
	}
}
