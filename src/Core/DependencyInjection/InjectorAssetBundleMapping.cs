/*
 * Adds asset-bundle loading to the XML injector. LoadAssetBundle parses one mapping asset and
 * LoadAssetBundleAll parses each asset of a set, both merging entries into the existing map
 * instead of replacing it as LoadMapping does. Parsing runs as a side effect inside Do when the
 * loader emits, and the returned observable only signals with Unit, so nothing is parsed unless it
 * is subscribed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Core.Utility;
using Core.Data.Value.Accessor;
using Core.Data.Value;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Xml;
using Revolve.Utility.Resource;
using UniRx;

namespace Core.DependencyInjection
{
    public class InjectorAssetBundleMapping : InjectorXMLMapping
    {
        public System.IObservable<UniRx.Unit> LoadAssetBundle(string key)
        {
            return AssetBundleHelper.LoadBattleMapping(key)
                                    .Do(textAsset => {
                                        // A null asset is skipped without a log, still ending in a
                                        // Unit.
                                        if (textAsset != null)
                                        {
                                            using (MemoryStream stream = new MemoryStream(textAsset.bytes))
                                            {
                                                using (XmlReader xmlReader = XmlReader.Create(stream))
                                                {
                                                    // IsMappingFile moves the reader onto the Mapping
                                                    // element, so ReadMap continues from its children; a
                                                    // file without one adds nothing.
                                                    if (IsMappingFile(xmlReader))
                                                    {
                                                        // The map is created here if absent, so loading
                                                        // works with or without an earlier LoadMapping or
                                                        // LoadMappingAll.
                                                        if (map == null)
                                                        {
                                                            map = new Dictionary<string, InstanceMap>();
                                                        }

                                                        // Names already in the map are logged and skipped,
                                                        // so the first loaded definition wins.
                                                        ReadMap(xmlReader);
                                                    }
                                                }
                                            }
                                        }
                                    })
                                    .Select(_ => UniRx.Unit.Default);
        }

        public System.IObservable<UniRx.Unit> LoadAssetBundleAll(string key)
        {
            return AssetBundleHelper.LoadBattleSkills(key)
                                    .Do(textAssets =>
                                    {
                                        if (textAssets != null)
                                        {
                                            // Assets are parsed one after another into the same
                                            // map; the using blocks close each reader and stream
                                            // before the next asset.
                                            textAssets.ToList()
                                                            .ForEach(textAsset => {
                                                                using (MemoryStream stream = new MemoryStream(textAsset.bytes))
                                                                {
                                                                    using (XmlReader xmlReader = XmlReader.Create(stream))
                                                                    {
                                                                        if (IsMappingFile(xmlReader))
                                                                        {
                                                                            if (map == null)
                                                                            {
                                                                                map = new Dictionary<string, InstanceMap>();
                                                                            }

                                                                            ReadMap(xmlReader);
                                                                        }
                                                                    }
                                                                }
                                                            });
                                        }
                                    })
                                    .Select(_ => UniRx.Unit.Default);
        }
    }
}
