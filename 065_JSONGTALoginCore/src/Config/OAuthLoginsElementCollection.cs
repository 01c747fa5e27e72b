/*
 * Holds the "oauth" entries of a configuration section as OAuthLoginElement objects keyed by Name;
 * CreateNewElement builds each entry while the section is read, and callers look entries up by
 * position, by name or by type prefix.
 */
using System;
using System.Configuration;

namespace JSON.GTA.LoginCore.Config {

	[ConfigurationCollection(typeof(OAuthLoginElement),
	  AddItemName="oauth",
	  CollectionType=ConfigurationElementCollectionType.AddRemoveClearMap)]
	public class OAuthLoginsElementCollection : ConfigurationElementCollection {

		/// <summary>
		/// Stays empty, so the collection itself declares no attributes.
		/// </summary>
		private static ConfigurationPropertyCollection m_properties;

		static OAuthLoginsElementCollection() {
			m_properties = new ConfigurationPropertyCollection();
		}

		public OAuthLoginsElementCollection() : base () {
		}

		protected override ConfigurationPropertyCollection Properties {
			get {
				return m_properties;
			}
		}

		public override ConfigurationElementCollectionType CollectionType {
			get {
				return ConfigurationElementCollectionType.BasicMap;
			}
		}

		protected override string ElementName {
			get {
				return "oauth";
			}
		}

		public OAuthLoginElement this[int index] {
			get {
				return (OAuthLoginElement)BaseGet(index);
			}
			// Replaces the entry at index: removes any existing one there, then inserts value at
			// that position.
			set {
				if(BaseGet(index) != null) {
					BaseRemoveAt(index);
				}
				BaseAdd(index, value);
			}
		}

		new public OAuthLoginElement this[string name] {
			get {
				return (OAuthLoginElement)BaseGet(name);
			}
		}

		/// <summary>
		/// Returns the first element in collection order whose Type is a prefix of type, e.g.
		/// "abc-2" matches Type "abc"; null when none matches.
		/// </summary>
		public  OAuthLoginElement GetByType(string type){
			foreach (OAuthLoginElement element in this) {
				if (type.StartsWith(element.Type)) {
					return element;
				}
			}
			return null;
		}

		protected override ConfigurationElement CreateNewElement() {
			return new OAuthLoginElement();
		} 

		/// <summary>
		/// Name is the key used by the string indexer, Remove(name) and GetKey.
		/// </summary>
		protected override Object GetElementKey(ConfigurationElement element) {
			return (element as OAuthLoginElement).Name;
		} 

		public void Add(OAuthLoginElement thing) {
			BaseAdd(thing);
		} 

		public void Remove(String name) {
			BaseRemove(name);
		} 

		public void Remove(OAuthLoginElement thing) {
			BaseRemove(GetElementKey(thing));
		}

		public void Clear() {
			BaseClear();
		}

		public void RemoveAt(int index) {
			BaseRemoveAt(index);
		}

		public String GetKey(int index) {
			return (String)BaseGetKey(index);
		}
	} 
}
