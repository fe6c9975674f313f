/*
 * Static helpers that load, query, edit and save XmlDocument files, and write a Hashtable tree out
 * as a new file. Queries are XPath expressions evaluated from the document root. createFile first
 * writes a root element to disk and reloads it; SerializeValue then recurses through the data,
 * turning tables into named child elements, lists into numbered children and leaf values into
 * text.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using System.Xml;
using System.IO;

public class XMLStream {
	public XMLStream () {}

	public static XmlDocument loadFile (string path) {
		if (File.Exists(path)) {
			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, external DTDs and entities are not fetched while loading.
			xmlDoc.XmlResolver = null;
			xmlDoc.Load(path);
			return xmlDoc;	
		} else {
			// A missing file gives null rather than throwing, so callers must check before
			// querying.
			return null;
		}
	}

	public static string readData (XmlDocument xmlDoc, string dataPath) {
		XmlElement root = xmlDoc.DocumentElement;
		XmlNode node = root.SelectSingleNode(dataPath);
		if (node != null) {
			return node.InnerText;
		} else {
			// When nothing matches, this marker text is returned instead of null.
			return "Not found.";
		}
	}

	public static Hashtable readAttribute (XmlDocument xmlDoc, string dataPath) {
		XmlElement root = xmlDoc.DocumentElement;
		XmlNode node = root.SelectSingleNode(dataPath);
		if (node != null) {
			XmlAttributeCollection attCol = node.Attributes;
			Hashtable data = new Hashtable();
			for (int i = 0; i < attCol.Count; i++) {
				data.Add(attCol[i].Name, attCol[i].Value);
			}
			return data;
		} else {
			return null;
		}
	}
	
	public static XmlDocument editData (XmlDocument xmlDoc, string dataPath, string value) {
		XmlElement root = xmlDoc.DocumentElement;
		XmlNode node = root.SelectSingleNode(dataPath);
		node.InnerText = value;
		return xmlDoc;
	}

	public static void saveFile (XmlDocument xmlDoc, string path) {
		xmlDoc.Save(path);
	}
	
	public static void createFile (string path, string rootElement, Hashtable data) {
		XmlTextWriter writer = new XmlTextWriter(path, Encoding.UTF8);
		writer.Formatting = Formatting.Indented;
		writer.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
		writer.WriteStartElement(rootElement);
		// The root must exist on disk before Load below can read it back.
		writer.Close();

		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.Load(path);
		
		SerializeValue(data, xmlDoc, xmlDoc.DocumentElement);
		xmlDoc.Save(path);
	}
	
	private static void SerializeValue(object data, XmlDocument xmlDoc, XmlElement rootElement) {
		if (data is Hashtable) {
			SerializeHashtable((Hashtable) data, xmlDoc, rootElement);	
		} else if (data is ArrayList) {
			SerializeArray((ArrayList) data, xmlDoc, rootElement);	
		} else {
			SerializeOther(data, xmlDoc, rootElement);	
		}	
	}
	
	private static void SerializeHashtable(Hashtable data, XmlDocument xmlDoc, XmlElement rootElement) {
		IDictionaryEnumerator enums = data.GetEnumerator();
		while (enums.MoveNext()) {
			// A key such as item|id:3 creates the element item with the attribute id="3"; each
			// part after a bar is split at its colon into a name and a value.
			string[] keyA = enums.Key.ToString().Split(new char[]{'|'});		
			XmlElement subElement = xmlDoc.CreateElement(keyA[0]);
			for (int i = 1; i < keyA.Length; i++) {
				string[] attA = keyA[i].Split(new char[]{':'});
				subElement.SetAttribute(attA[0], attA[1]);	
			}
			SerializeValue(enums.Value, xmlDoc, subElement);
			rootElement.AppendChild(subElement);
		}
	}
	
	private static void SerializeArray(ArrayList data, XmlDocument xmlDoc, XmlElement rootElement) {
		for (int i = 0; i < data.Count; i++) {
			// Children are named after the parent plus their index, so a list under list gives
			// list0, list1 and so on.
			XmlElement subElement = xmlDoc.CreateElement(rootElement.Name+i);
			SerializeValue(data[i], xmlDoc, subElement);
			rootElement.AppendChild(subElement);
		}
	}
	
	private static void SerializeOther(object data, XmlDocument xmlDoc, XmlElement rootElement) {
		if (data is string) {
			rootElement.InnerText = (string) data;
		} else if (IsNumeric(data)) {
			rootElement.InnerText = Convert.ToDouble(data).ToString();	
		} else if (data is bool) {
			if ((bool) data) {
				rootElement.InnerText = "true";
			} else {
				rootElement.InnerText = "false";	
			}
		}
	}
	
	private static bool IsNumeric(object value) {
		double result;
		return (value == null) ? false : Double.TryParse(value.ToString(), out result);
	}
}
