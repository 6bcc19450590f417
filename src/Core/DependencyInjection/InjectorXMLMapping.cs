/*
 * Fills the injector's template map from XML text assets loaded from Resources. LoadMapping
 * replaces the map with the contents of one file under Battle. LoadMappingAll instead sets a
 * directory and empties the map, after which each missing key makes InjectionEmpty load the file
 * of that name and add its entries. ReadMap turns nested elements into InstanceMap nodes with a
 * stack, and Argument elements become arguments of the enclosing node.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Core.Utility;
using Core.Data.Value.Accessor;
using Core.Data.Value;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Xml;

namespace Core.DependencyInjection
{
    public class InjectorXMLMapping : Injector
    {
        /// <summary>
        /// Null until LoadMappingAll runs; once set it ends with a slash unless it is empty.
        /// </summary>
        string LoadDirectory;

        public InjectorXMLMapping()
        {
        }

        public override bool LoadMapping(string key, bool clear)
        {
            bool isLoad = false;

            var textAsset = Resources.Load<TextAsset>("Battle/" + key);

            if (textAsset != null)
            {
                MemoryStream stream = new MemoryStream(textAsset.bytes);
                XmlReader xmlReader = XmlReader.Create(stream);

                // The map is replaced only when the asset exists; a missing asset keeps the
                // previous map.
                map = new Dictionary<string, InstanceMap>();
                if (IsMappingFile(xmlReader))
                {
                    ReadMap(xmlReader);
                }

                xmlReader.Close();
                stream.Close();
            }

            return isLoad;
        }

        public override void InjectionEmpty(string key)
        {
            // Without LoadMappingAll there is no directory to load from, so the miss is only
            // logged.
            if(LoadDirectory == null)
            {
                base.InjectionEmpty(key);
                return;
            }

            // Example: LoadDirectory Skill/ and key A load the Resources path Skill/A.
            var textAsset = Resources.Load<TextAsset>(LoadDirectory + key);
            if (textAsset != null)
            {
                MemoryStream stream = new MemoryStream(textAsset.bytes);
                XmlReader xmlReader = XmlReader.Create(stream);

                if (IsMappingFile(xmlReader))
                {
                    // Entries are added to the current map, so earlier files stay loaded; the file
                    // must define an entry named key for the retry in Injection to succeed.
                    ReadMap(xmlReader);
                }

                xmlReader.Close();
                stream.Close();
            }
            else
            {
                base.InjectionEmpty(LoadDirectory + key);
            }
        }

        public override void LoadMappingAll(string directory)
        {
            // Example: Skill becomes Skill/, while an empty directory adds no slash, so keys load
            // from the Resources root.
            LoadDirectory = directory + (directory != string.Empty ? "/" : string.Empty);

            // No files are read here; the empty map makes every later key a miss that
            // InjectionEmpty loads on demand.
            map = new Dictionary<string, InstanceMap>();
        }

        protected bool IsMappingFile(XmlReader xmlReader)
        {
            bool bIs = false;

            // Elements before Mapping are skipped, and the reader is left on the Mapping element
            // so the caller reads on from there.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    if (xmlReader.Name == "Mapping")
                    {
                        bIs = true;
                        break;
                    }
                }
            }

            return bIs;
        }

        protected void ReadMap(XmlReader xmlReader)
        {
            // The stack holds the open elements that have content; its top is the parent of the
            // next element, and an empty stack means a top-level entry.
            Stack<InstanceMap> stack = new Stack<InstanceMap>();

            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element://#필드
                        if (xmlReader.Name == "Argument")
                        {
                            // A self-closing Argument has no value and is skipped; it has no end
                            // element to pop.
                            if (!xmlReader.IsEmptyElement)
                            {
                                string key = xmlReader.GetAttribute("name");
                                string type = xmlReader.GetAttribute("type");
                                string value = string.Empty;

                                if (!string.IsNullOrEmpty(key))
                                {
                                    // ReadValue consumes up to the Argument's end element, so the
                                    // main loop never sees it and does not pop the stack for it.
                                    value = ReadValue(xmlReader);
                                }

                                // An Argument outside any element is dropped.
                                if (stack.Count > 0)
                                {
                                    stack.Peek().AddArgment(key, type, value);
                                }
                            } 
                        }
                        else
                        {
                            // Example: Mapping containing A, which contains a self-closing B,
                            // stores A in the map with B as its only child.
                            InstanceMap instance = new InstanceMap();

                            instance.name = xmlReader.GetAttribute("name");
                            instance.type = xmlReader.GetAttribute("type");

                            if (stack.Count == 0)
                            {
                                // A repeated top-level name keeps the first entry; the later
                                // element is still pushed, so its children attach to a node that
                                // is not stored.
                                if (map.ContainsKey(instance.name))
                                {
                                    Debug.Log("An element with the same key already exists in the dictionary.\n" + instance.name);
                                }
                                else
                                {
                                    map.Add(instance.name, instance);
                                }
                            }
                            else
                            {
                                stack.Peek().AddChild(instance);
                            }
                            
                            // Self-closing elements produce no EndElement node, so only elements
                            // with content are pushed and later popped.
                            if (!xmlReader.IsEmptyElement)
                            {
                                stack.Push(instance);
                            }
                        }

                        break;
                    case XmlNodeType.EndElement://#필드의 끝
                        // The closing Mapping tag arrives with an empty stack and is passed over
                        // by this check.
                        if (stack.Count > 0)
                        {
                            stack.Pop();
                        }

                        break;
                    default:
                        break;
                }
            }
        }

        //value값을 얻기위한 메소드
        private string ReadValue(XmlReader xmlReader)
        {
            // Empty text is returned for an Argument with no text node.
            string value = string.Empty;

            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Text:
                        {
                            // Keeps the trimmed text of the latest text node seen before the first
                            // end element.
                            value = xmlReader.Value.Trim();
                            break;
                        }
                    case XmlNodeType.EndElement:
                        {
                            // Returns at the first end element, normally the Argument's own
                            // closing tag, leaving the reader there.
                            return value;
                        }
                    default:
                        {
                            break;
                        }
                }
            }

            // Reached only if the document ends first.
            return value;
        }
    }
}
