/*
 * Holds the installed-plugin records, finds or removes one by extent id ignoring case, and raises
 * CollectionChanged after each insert or removal made through the base List. As an
 * IXmlSerializable it reads and writes its items inside a "Plugins" element. It passes the
 * serializer a list of known types: every concrete type in this assembly assignable to PluginInfo.
 * Items loaded by ReadXml go straight into InnerList, so loading raises no change events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JSON.GTA.Utilities;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;

namespace JSON.GTA.Plugins.Verification
{
    /// <summary>
    /// 实现序列化的接口
    /// </summary>
    [Serializable]
    public class PluginInfoCollection : CollectionBase, IXmlSerializable
    {
        private EventHandler itemsCollectionChanged;
        /// <summary>
        /// Static, so every instance shares one array; each constructor call refills it from the
        /// assembly scan.
        /// </summary>
        private static Type[] _animalTypes;

        public PluginInfoCollection()
        {
            _animalTypes = GetAnimalTypes().ToArray();
        }

        public void Add(PluginInfo pluginInfo)
        {
            List.Add(pluginInfo);
        }


        /// <summary>
        /// Linear scan in insertion order; the first item whose ExtentId equals id ignoring case
        /// wins, so "ABC" finds "abc". Items that are not PluginInfo are skipped, and no match
        /// returns null.
        /// </summary>
        public PluginInfo this[string id]
        {
            get
            {
                foreach (object item in InnerList)
                {
                    PluginInfo pluginItem = item as PluginInfo;
                    if (pluginItem != null && string.Compare(pluginItem.ExtentId, id, true) == 0)
                    {
                        return pluginItem;
                    }
                }
                return null;
            }
        }



        /// <summary>
        /// Subscription without locks: combine the handler with the delegate last read, and swap it
        /// in only if the field still holds that value. Otherwise retry with the value just seen,
        /// so concurrent add and remove calls lose no handler.
        /// </summary>
        public event EventHandler CollectionChanged
        {
            add
            {
                EventHandler handler2;
                EventHandler itemsCollectionChanged = this.itemsCollectionChanged;
                do
                {
                    handler2 = itemsCollectionChanged;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                    itemsCollectionChanged = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.itemsCollectionChanged, handler3, handler2);
                }
                while (itemsCollectionChanged != handler2);
            }
            remove
            {
                EventHandler handler2;
                EventHandler itemsCollectionChanged = this.itemsCollectionChanged;
                do
                {
                    handler2 = itemsCollectionChanged;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                    itemsCollectionChanged = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.itemsCollectionChanged, handler3, handler2);
                }
                while (itemsCollectionChanged != handler2);
            }
        }

        /// <summary>
        /// 触发添加项通知事件
        /// </summary>
        public void OnCollectionChanged()
        {
            if (itemsCollectionChanged != null)
                itemsCollectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// CollectionBase calls this after List.Add or List.Insert succeeds, so Add here notifies
        /// subscribers.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            OnCollectionChanged();
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            OnCollectionChanged();
        }

        #region IXmlSerializable 成员

        public XmlSchema GetSchema()
        {

            return null;

        }

        /// <summary>
        /// The reader starts on the wrapper element written by the XML serializer; that start tag
        /// is consumed first, and the Plugins element written by WriteXml is expected inside it.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {

          bool bIsEmpty = reader.IsEmptyElement;

          reader.Read();

          // A self-closing wrapper has already been passed by Read, so returning here leaves the
          // collection unchanged.
          if (bIsEmpty) return;

          reader.MoveToContent();
          reader.ReadStartElement("Plugins");

          //其中 GenericSerializer.Deserialize 是一个自己写的静态函数，进行反序列化

            ArrayList list = GenericSerializer.Deserialize<ArrayList>(reader, _animalTypes);

          // A null result adds nothing; otherwise items are appended after any already present
          // rather than replacing them.
          if (list != null)
          {
              foreach (object o in list)
                  InnerList.Add(o);

          }

          reader.ReadEndElement();

        }

        public void WriteXml(XmlWriter writer)
        {
            // Mirrors ReadXml: the inner list sits in a Plugins element within the outer element
            // the XML serializer writes itself.
            writer.WriteStartElement("Plugins");
          //其中 GenericSerializer.Serialize 是一个自己写的静态函数，进行序列化 
            GenericSerializer.Serialize(InnerList, writer, _animalTypes);
            writer.WriteEndElement();
        }

        //返回所有可以序列化的类型

        public static List<Type> GetAnimalTypes()
        {
            // Only this assembly is scanned; PluginInfo itself is included since a type is
            // assignable from itself, while abstract types and interfaces are skipped.
            List<Type> typeList = new List<Type>();

            Assembly asm = Assembly.GetAssembly(typeof(PluginInfoCollection));
            Type baseType = typeof(PluginInfo);

            foreach (Type type in asm.GetTypes())
            {
                if (type.IsAbstract || type.IsInterface)
                    continue;
                if (baseType.IsAssignableFrom(type))
                {
                    typeList.Add(type);
                }
            }
            return typeList;
        }


        #endregion

        /// <summary>
        /// Removes only the first case-insensitive match, through List so CollectionChanged fires;
        /// an unknown id changes nothing.
        /// </summary>
        public void Remove(string id)
        {

            for (int i = 0; i < List.Count; i++)
            {
                PluginInfo item = List[i] as PluginInfo;

                if (string.Compare(item.ExtentId, id, true) == 0)
                {
                    List.RemoveAt(i);
                    break;
                }
            }
        }
    }
}
