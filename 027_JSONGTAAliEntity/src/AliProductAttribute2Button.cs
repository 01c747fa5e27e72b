/*
 * Models a cascading selection attribute whose choices are filled level by level: a country list
 * is built in the constructor, and each country, make or model choice hands the chosen path to an
 * injected delegate whose callback fills the next list, while choosing again at a higher level
 * clears the lower lists. The path passed at each step is a list of (attribute id, value id)
 * pairs, starting with this attribute's Id and the chosen country value. Stored properties are
 * turned back into engine selections by initializes, which walks six levels through the
 * synchronous Func delegate, and OnRead flattens those selections and their ancestors into
 * properties for saving. Nested classes wrap values with a parent link, and group trim/engine
 * pairs for selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Entity
{
    public class AliProductAttribute2Button : AliProductAttribute2
    {
        /// <summary>
        /// Only source values whose Id is non-zero become country entries; each is wrapped with no
        /// parent (Superse null) and with ID set to this attribute's Id, which is what later
        /// lookups compare against AttrId. A null values list leaves CountryValues null. The
        /// wrapper constructor does not set categoryId, so it stays 0 unless assigned elsewhere.
        /// </summary>
        public AliProductAttribute2Button(long id, AliNames2 names, AliProductAttributeShowTypes attributeShowTypeValue, string inputType, Boolean keyAttribute, Boolean required, Boolean visible, List<AliProductAttributeValue2> values)
            : base(id, names, attributeShowTypeValue, inputType, keyAttribute, required, visible)
        {
            CountryValues = values?.Where(o => o.Id != 0).Select(o => new AliProductAttributeValue2Color(o, null, Id)).ToList();
        }


        /// <summary>
        /// Backing field for the country choice; the make and model setters and both initialize
        /// methods read Country.Value.Id and categoryId from the chosen or matched country entry.
        /// </summary>
        private AliProductAttributeValue2Color _selectedItemCountry;

        public AliProductAttributeValue2Color SelectedItemCountry
        {
            get { return _selectedItemCountry; }
            // Setting the same instance again does nothing, so no reload happens. A non-null
            // choice with Action present requests the make list; a null choice or a missing Action
            // clears makes, models and trims at once.
            set
            {
                if (!Equals(_selectedItemCountry, value))
                {
                    _selectedItemCountry = value;
                    OnPropertyChanged("SelectedItemCountry");
                    if (Action != null && SelectedItemCountry != null)
                    {
                        // The path for the country level holds one pair; for example Id 200 with
                        // country value Id 10 gives [(200,10)].
                        var keyValuePairs = new List<KeyValuePair<long, long>>()
                                            {
                                                new KeyValuePair<long, long>(Id,SelectedItemCountry.Value.Id),
                                            };
                        // The request is asynchronous: MakeValues only changes when
                        // CallbackCountry runs, and the country's categoryId is passed through to
                        // the delegate.
                        Action.Invoke(SelectedItemCountry, keyValuePairs, SelectedItemCountry.categoryId, CallbackCountry);
                    }
                    else
                    {
                        MakeValues = null;
                        ModelValues = null;
                        Fours = null;
                    }
                }
            }
        }

        /// <summary>
        /// On error the lists are left as they were. On success makes are replaced and models and
        /// trims are cleared, since any earlier lower choices no longer belong to the new country;
        /// a result of another type yields null through the as cast.
        /// </summary>
        private void CallbackCountry(ThreadProxyCallbackResult obj)
        {
            if (!obj.HasError)
            {
                MakeValues = obj.Result as List<AliProductAttributeValue2Color>;
                ModelValues = null;
                Fours = null;
            }
        }

        private AliProductAttributeValue2Color _selectedItemMake;

        /// <summary>
        /// Works like the country setter one level down: a real choice requests the model list,
        /// while null or a missing Action clears models and trims but keeps MakeValues.
        /// </summary>
        public AliProductAttributeValue2Color SelectedItemMake
        {
            get { return _selectedItemMake; }
            set
            {
                if (!Equals(_selectedItemMake, value))
                {
                    _selectedItemMake = value;
                    OnPropertyChanged("SelectedItemMake");
                    if (Action != null && SelectedItemMake != null)
                    {
                        // The path grows by one pair built from the make's ParentAttribute.Id and
                        // its own Id; with parent attribute 201 and make 20 the example above
                        // becomes [(200,10),(201,20)].
                        var keyValuePairs = new List<KeyValuePair<long, long>>()
                                            {
                                                new KeyValuePair<long, long>(Id,SelectedItemCountry.Value.Id),
                                                new KeyValuePair<long, long>(SelectedItemMake.Value.ParentAttribute.Id,SelectedItemMake.Value.Id)
                                            };
                        // categoryId still comes from the country choice, so the make level reuses
                        // the country's category.
                        Action.Invoke(SelectedItemMake, keyValuePairs, SelectedItemCountry.categoryId, CallbackMake);
                    }
                    else
                    {
                        ModelValues = null;
                        Fours = null;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces models and clears trims on success; errors leave everything untouched.
        /// </summary>
        private void CallbackMake(ThreadProxyCallbackResult obj)
        {
            if (!obj.HasError)
            {
                ModelValues = obj.Result as List<AliProductAttributeValue2Color>;
                Fours = null;
            }
        }

        private AliProductAttributeValue2Color _selectedItemModel;

        /// <summary>
        /// The model level is the last one driven from here and uses ActionFinally instead of
        /// Action, whose callback fills Fours with trim/engine pairs instead of another value list.
        /// </summary>
        public AliProductAttributeValue2Color SelectedItemModel
        {
            get { return _selectedItemModel; }
            set
            {
                if (!Equals(_selectedItemModel, value))
                {
                    _selectedItemModel = value;
                    OnPropertyChanged("SelectedItemModel");
                    if (Action != null && SelectedItemModel != null)
                    {
                        // Three pairs: country, make and model, each after the first taken from
                        // the value's ParentAttribute.Id and Id.
                        var keyValuePairs = new List<KeyValuePair<long, long>>()
                                            {
                                                new KeyValuePair<long, long>(Id,SelectedItemCountry.Value.Id),
                                                new KeyValuePair<long, long>(SelectedItemMake.Value.ParentAttribute.Id,SelectedItemMake.Value.Id),
                                                new KeyValuePair<long, long>(SelectedItemModel.Value.ParentAttribute.Id,SelectedItemModel.Value.Id),
                                            };
                        ActionFinally.Invoke(SelectedItemModel, keyValuePairs, SelectedItemCountry.categoryId, CallbackModel);
                    }
                    else
                    {
                        Fours = null;
                    }
                }
            }
        }

        /// <summary>
        /// The result is cast to an ObservableCollection of TrimEngines, unlike the two earlier
        /// callbacks that expect a List of value wrappers.
        /// </summary>
        private void CallbackModel(ThreadProxyCallbackResult obj)
        {
            if (!obj.HasError)
            {
                Fours = obj.Result as ObservableCollection<TrimEngines>;
            }
        }

        private ObservableCollection<TrimEngines> _Fours;

        /// <summary>
        /// Holds the trim/engine pairs for the chosen model; cleared whenever a higher level
        /// changes.
        /// </summary>
        public ObservableCollection<TrimEngines> Fours
        {
            get { return _Fours; }
            set
            {
                if (!Equals(_Fours, value))
                {
                    _Fours = value;
                    OnPropertyChanged("Fours");
                }
            }
        }


        /// <summary>
        /// Synchronous counterpart of Action: takes the chosen value, the path pairs and a category
        /// id and returns the next level's entries; initializes and initializeRend use it to
        /// rebuild chains, and both do nothing while it is null.
        /// </summary>
        public Func<AliProductAttributeValue2Color, List<KeyValuePair<long, long>>, long, List<AliProductAttributeValue2Color>> Func;

        /// <summary>
        /// Asynchronous loader used by the country and make setters; the last argument is the
        /// callback that receives the result.
        /// </summary>
        public Action<AliProductAttributeValue2Color, List<KeyValuePair<long, long>>, long, Action<ThreadProxyCallbackResult>> Action;

        /// <summary>
        /// Loader used only by the model setter, with the same signature as Action.
        /// </summary>
        public Action<AliProductAttributeValue2Color, List<KeyValuePair<long, long>>, long, Action<ThreadProxyCallbackResult>> ActionFinally;


        private List<AliProductAttributeValue2Color> _countryValues;

        public List<AliProductAttributeValue2Color> CountryValues
        {
            get { return _countryValues; }
            set
            {
                if (!Equals(_countryValues, value))
                {
                    _countryValues = value;
                    OnPropertyChanged("CountryValues");
                }
            }
        }

        private List<AliProductAttributeValue2Color> _makeValues;

        public List<AliProductAttributeValue2Color> MakeValues
        {
            get { return _makeValues; }
            set
            {
                if (!Equals(_makeValues, value))
                {
                    _makeValues = value;
                    OnPropertyChanged("MakeValues");
                }
            }
        }

        private List<AliProductAttributeValue2Color> _modelValues;

        public List<AliProductAttributeValue2Color> ModelValues
        {
            get { return _modelValues; }
            set
            {
                if (!Equals(_modelValues, value))
                {
                    _modelValues = value;
                    OnPropertyChanged("ModelValues");
                }
            }
        }

        /// <summary>
        /// Starts as an empty collection so OnRead can enumerate it before initialize has run;
        /// initialize replaces the instance instead of filling it.
        /// </summary>
        ObservableCollection<AliProductAttributeValue2Color> _engineSelectItemValues = new ObservableCollection<AliProductAttributeValue2Color>();

        public ObservableCollection<AliProductAttributeValue2Color> EngineSelectItemValues
        {
            get { return _engineSelectItemValues; }
            set
            {
                if (!Equals(_engineSelectItemValues, value))
                {
                    _engineSelectItemValues = value;
                    OnPropertyChanged("EngineSelectItemValues");
                }
            }
        }

        public override string this[string columnName]
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Walks both parent chains in step and compares ID and Value.Id at each level whose two
        /// parents are both present; as soon as either side has no parent it returns true. For
        /// example, two make entries whose Superse are countries compare the makes, then recurse on
        /// the countries, whose null Superse ends the walk with true, so the two country entries
        /// themselves are not compared.
        /// </summary>
        public Boolean comparison(AliProductAttributeValue2Color Value1, AliProductAttributeValue2Color Value2)
        {
            if (Value1?.Superse == null || Value2?.Superse == null)
            {
                return true;
            }
            return Value1.ID == Value2.ID && Value1.Value.Id == Value2.Value.Id && comparison(Value1.Superse, Value2.Superse);
        }

        /// <summary>
        /// Reports success regardless of the current selection.
        /// </summary>
        protected override bool Verify()
        {
            return true;
        }

        /// <summary>
        /// Builds the saved form of the engine selections: each engine becomes a property, followed
        /// by its five ancestors reached through Superse, so each entry carries a six-level chain.
        /// </summary>
        protected override IList<AliProductProperty> OnRead()
        {
            var list = new List<AliProductProperty>();

            if (EngineSelectItemValues.IsEmptyAndGreaterThanZero())
            {
                foreach (var value in EngineSelectItemValues)
                {
                    // The engine-level property is added without a duplicate check; only the
                    // ancestor levels below are deduplicated.
                    list.Add(new AliProductProperty(value.ID, value.Value.Id)
                    {
                        Attribute = this,
                        AttributeValue = value.Value

                    });
                    // An ancestor is skipped when the list already holds a property with the same
                    // AttrId and AttrValueId. For example, two engines under one trim add the
                    // trim, year, model, make and country only once, giving seven properties
                    // instead of twelve.
                    if (list.FirstOrDefault(o => o.AttrValueId == value.Superse.Value.Id && o.AttrId == value.Superse.ID)==null)
                    {
                        list.Add(new AliProductProperty(value.Superse.ID, value.Superse.Value.Id)
                        {
                            Attribute = this,
                            AttributeValue = value.Superse.Value

                        });
                    }
                    if (list.FirstOrDefault(o => o.AttrValueId == value.Superse.Superse.Value.Id && o.AttrId == value.Superse.Superse.ID)==null)
                    {
                        list.Add(new AliProductProperty(value.Superse.Superse.ID, value.Superse.Superse.Value.Id)
                        {
                            Attribute = this,
                            AttributeValue = value.Superse.Superse.Value

                        });
                    }
                    if (list.FirstOrDefault(o => o.AttrValueId == value.Superse.Superse.Superse.Value.Id && o.AttrId == value.Superse.Superse.Superse.ID)==null)
                    {
                        list.Add(new AliProductProperty(value.Superse.Superse.Superse.ID, value.Superse.Superse.Superse.Value.Id)
                        {
                            Attribute = this,
                            AttributeValue = value.Superse.Superse.Superse.Value

                        });
                    }
                    if (list.FirstOrDefault(o => o.AttrValueId == value.Superse.Superse.Superse.Superse.Value.Id && o.AttrId == value.Superse.Superse.Superse.Superse.ID)==null)
                    {
                        list.Add(new AliProductProperty(value.Superse.Superse.Superse.Superse.ID, value.Superse.Superse.Superse.Superse.Value.Id)
                        {
                            Attribute = this,
                            AttributeValue = value.Superse.Superse.Superse.Superse.Value

                        });
                    }
                    if (list.FirstOrDefault(o => o.AttrValueId == value.Superse.Superse.Superse.Superse.Superse.Value.Id && o.AttrId == value.Superse.Superse.Superse.Superse.Superse.ID)==null)
                    {
                        list.Add(new AliProductProperty(value.Superse.Superse.Superse.Superse.Superse.ID, value.Superse.Superse.Superse.Superse.Superse.Value.Id)
                        {
                            Attribute = this,
                            AttributeValue = value.Superse.Superse.Superse.Superse.Superse.Value

                        });
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Performs no binding; EngineSelectItemValues is filled through initialize instead.
        /// </summary>
        protected override bool OnBind(IList<AliProductProperty> properties)
        {
            return true;
        }

        /// <summary>
        /// Replaces the engine selection with the entries rebuilt from the given properties, which
        /// raises the change notification when the instance differs.
        /// </summary>
        public void initialize(IList<AliProductProperty> properties)
        {
            EngineSelectItemValues = initializes(properties);
        }

        /// <summary>
        /// Rebuilds engine entries from flat properties by descending six levels: a property
        /// matching a country entry starts the chain, then Func is called with the growing path to
        /// fetch each next level, and only properties matching an entry returned at that level
        /// continue. The returned collection holds the engine-level entries returned by Func, not
        /// the properties. Nothing is returned when Func is null or the properties fail the check.
        /// </summary>
        public ObservableCollection<AliProductAttributeValue2Color> initializes(IList<AliProductProperty> properties)
        {
            var list = new ObservableCollection<AliProductAttributeValue2Color>();
            if (properties.IsEmptyAndGreaterThanZero() && Func != null)
            {
                foreach (var item in properties)
                {
                    // A country matches when the property's AttrId equals this attribute's Id and
                    // its AttrValueId, read as 0 when absent, equals the entry's value Id.
                    if (CountryValues.FirstOrDefault(o => Id == item.AttrId && o.Value.Id == item.AttrValueId.GetValueOrDefault()) != null)
                    {
                        var Country = CountryValues.FirstOrDefault(o => Id == item.AttrId && o.Value.Id == item.AttrValueId.GetValueOrDefault());
                        var keyValuePairs = new List<KeyValuePair<long, long>>()
                            {
                                new KeyValuePair<long,long>(Id,Country.Value.Id)
                            };
                        var makeValues = Func.Invoke(Country, keyValuePairs, Country.categoryId);
                        // Candidate properties for the next level are those whose AttrId equals
                        // the ID of the first entry Func returned, so every entry of one level is
                        // taken to share that ID.
                        var propertyArray = properties.Where(o => o.AttrId == makeValues.FirstOrDefault().ID);
                        if (propertyArray.IsEmptyAndGreaterThanZero())
                        {
                            foreach (var make in propertyArray)
                            {
                                if (makeValues.FirstOrDefault(o => o.ID == make.AttrId && o.Value.Id == make.AttrValueId.GetValueOrDefault()) != null)
                                {
                                    var Make = makeValues.FirstOrDefault(o => o.ID == make.AttrId && o.Value.Id == make.AttrValueId.GetValueOrDefault());
                                    var keyValuePairsMake = new List<KeyValuePair<long, long>>()
                            {
                                new KeyValuePair<long,long>(Id,Country.Value.Id),
                                new KeyValuePair<long,long>(Make.Value.ParentAttribute.Id,Make.Value.Id)
                            };
                                    // The model list is materialised with ToList before being
                                    // searched repeatedly; the other levels search Func's result
                                    // directly.
                                    var modelValues = Func.Invoke(Make, keyValuePairsMake, Country.categoryId).ToList();
                                    var propertyModelArray = properties.Where(o => o.AttrId == modelValues.FirstOrDefault().ID);
                                    if (propertyModelArray.IsEmptyAndGreaterThanZero())
                                    {
                                        foreach (var Model in propertyModelArray)
                                        {
                                            if (modelValues.FirstOrDefault(o => o.ID == Model.AttrId && o.Value.Id == Model.AttrValueId.GetValueOrDefault()) != null)
                                            {
                                                var Model1 = modelValues.FirstOrDefault(o => o.ID == Model.AttrId && o.Value.Id == Model.AttrValueId.GetValueOrDefault());
                                                var keyValuePairsModel = new List<KeyValuePair<long, long>>()
                            {
                                new KeyValuePair<long,long>(Id,Country.Value.Id),
                                new KeyValuePair<long,long>(Make.Value.ParentAttribute.Id,Make.Value.Id),
                                new KeyValuePair<long,long>(Model1.Value.ParentAttribute.Id,Model1.Value.Id)
                            };
                                                // Fourth level: the path now holds country, make and
                                                // model pairs, and the result is matched against
                                                // properties the same way.
                                                var YearValues = Func.Invoke(Model1, keyValuePairsModel, Country.categoryId);
                                                var Yearss = properties.Where(o => o.AttrId == YearValues.FirstOrDefault().ID);
                                                if (Yearss.IsEmptyAndGreaterThanZero())
                                                {
                                                    foreach (var year in Yearss)
                                                    {
                                                        if (YearValues.FirstOrDefault(o => o.ID == year.AttrId && o.Value.Id == year.AttrValueId.GetValueOrDefault()) != null)
                                                        {
                                                            var year1 = YearValues.FirstOrDefault(o => o.ID == year.AttrId && o.Value.Id == year.AttrValueId.GetValueOrDefault());
                                                            var keyValuePairsYear = new List<KeyValuePair<long, long>>()
                            {
                                new KeyValuePair<long,long>(Id,Country.Value.Id),
                                new KeyValuePair<long,long>(Make.Value.ParentAttribute.Id,Make.Value.Id),
                                new KeyValuePair<long,long>(Model1.Value.ParentAttribute.Id,Model1.Value.Id),
                                new KeyValuePair<long,long>(year1.Value.ParentAttribute.Id,year1.Value.Id)
                            };
                                                            // Fifth level, reached with a four-pair path
                                                            // including the year.
                                                            var TrimValues = Func.Invoke(year1, keyValuePairsYear, Country.categoryId);
                                                            var Trims = properties.Where(o => o.AttrId == TrimValues.FirstOrDefault().ID);
                                                            if (Trims.IsEmptyAndGreaterThanZero())
                                                            {
                                                                foreach (var trim in Trims)
                                                                {
                                                                    if (TrimValues.FirstOrDefault(o => o.ID == trim.AttrId && o.Value.Id == trim.AttrValueId.GetValueOrDefault()) != null)
                                                                    {
                                                                        var trim1 = TrimValues.FirstOrDefault(o => o.ID == trim.AttrId && o.Value.Id == trim.AttrValueId.GetValueOrDefault());
                                                                        var keyValuePairsTrim = new List<KeyValuePair<long, long>>()
                            {
                                new KeyValuePair<long,long>(Id,Country.Value.Id),
                                new KeyValuePair<long,long>(Make.Value.ParentAttribute.Id,Make.Value.Id),
                                new KeyValuePair<long,long>(Model1.Value.ParentAttribute.Id,Model1.Value.Id),
                                new KeyValuePair<long,long>(year1.Value.ParentAttribute.Id,year1.Value.Id),
                                new KeyValuePair<long,long>(trim1.Value.ParentAttribute.Id,trim1.Value.Id)
                            };
                                                                        // Last lookup with the full five-pair path; matching
                                                                        // properties here select the entries added to the
                                                                        // result.
                                                                        var EngineValues = Func.Invoke(trim1, keyValuePairsTrim, Country.categoryId);
                                                                        var Engines = properties.Where(o => o.AttrId == EngineValues.FirstOrDefault().ID);
                                                                        if (Engines.IsEmptyAndGreaterThanZero())
                                                                        {
                                                                            foreach (var Engine in Engines)
                                                                            {
                                                                                if (EngineValues.FirstOrDefault(o => o.ID == Engine.AttrId && o.Value.Id == Engine.AttrValueId.GetValueOrDefault()) != null)
                                                                                {
                                                                                    // The entry added is the one found in EngineValues,
                                                                                    // so its parent links come from whatever Func
                                                                                    // attached, not from the wrappers matched above.
                                                                                    list.Add(EngineValues.FirstOrDefault(o => o.ID == Engine.AttrId && o.Value.Id == Engine.AttrValueId.GetValueOrDefault()));
                                                                                }
                                                                            }

                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Follows the same matching as initializes but stops one level earlier in naming: country,
        /// make, model, then the level Func returns for the model. Instead of wrapper entries it
        /// returns the input properties themselves, each added when it matches at its level, so the
        /// result is the subset of properties that form a valid chain up to that fourth level.
        /// </summary>
        public IList<AliProductProperty> initializeRend(IList<AliProductProperty> properties)
        {
            IList<AliProductProperty> list = new List<AliProductProperty>();
            if (properties.IsEmptyAndGreaterThanZero() && Func != null)
            {
                foreach (var item in properties)
                {
                    if (CountryValues.FirstOrDefault(o => Id == item.AttrId && o.Value.Id == item.AttrValueId.GetValueOrDefault()) != null)
                    {
                        // The country property is added before its descendants, so the output
                        // lists each level's property ahead of those found beneath it.
                        list.Add(item);
                        var Country = CountryValues.FirstOrDefault(o => Id == item.AttrId && o.Value.Id == item.AttrValueId.GetValueOrDefault());
                        var keyValuePairs = new List<KeyValuePair<long, long>>()
                        {
                            new KeyValuePair<long,long>(Id,Country.Value.Id)
                        };
                        var makeValues = Func.Invoke(Country, keyValuePairs, Country.categoryId);
                        var propertyArray = properties.Where(o => o.AttrId == makeValues.FirstOrDefault().ID);
                        if (propertyArray.IsEmptyAndGreaterThanZero())
                        {
                            foreach (var make in propertyArray)
                            {
                                if (makeValues.FirstOrDefault(o => o.ID == make.AttrId && o.Value.Id == make.AttrValueId.GetValueOrDefault()) != null)
                                {
                                    list.Add(make);
                                    var Make = makeValues.FirstOrDefault(o => o.ID == make.AttrId && o.Value.Id == make.AttrValueId.GetValueOrDefault());
                                    var keyValuePairsMake = new List<KeyValuePair<long, long>>()
                                    {
                                        new KeyValuePair<long,long>(Id,Country.Value.Id),
                                        new KeyValuePair<long,long>(Make.Value.ParentAttribute.Id,Make.Value.Id)
                                    };
                                    var modelValues = Func.Invoke(Make, keyValuePairsMake, Country.categoryId).ToList();
                                    var propertyModelArray = properties.Where(o => o.AttrId == modelValues.FirstOrDefault().ID);
                                    if (propertyModelArray.IsEmptyAndGreaterThanZero())
                                    {
                                        foreach (var Model in propertyModelArray)
                                        {
                                            if (modelValues.FirstOrDefault(o => o.ID == Model.AttrId && o.Value.Id == Model.AttrValueId.GetValueOrDefault()) != null)
                                            {
                                                var Model1 = modelValues.FirstOrDefault(o => o.ID == Model.AttrId && o.Value.Id == Model.AttrValueId.GetValueOrDefault());
                                                list.Add(Model);
                                                var keyValuePairsModel = new List<KeyValuePair<long, long>>()
                                                {
                                                    new KeyValuePair<long,long>(Id,Country.Value.Id),
                                                    new KeyValuePair<long,long>(Make.Value.ParentAttribute.Id,Make.Value.Id),
                                                    new KeyValuePair<long,long>(Model1.Value.ParentAttribute.Id,Model1.Value.Id)
                                                };
                                                // With a three-pair path this fetches the level
                                                // below the model, which here is treated as the
                                                // final level to keep.
                                                var engineValues = Func.Invoke(Model1, keyValuePairsModel, Country.categoryId);
                                                var Engines = properties.Where(o => o.AttrId == engineValues.FirstOrDefault().ID);
                                                if (Engines.IsEmptyAndGreaterThanZero())
                                                {
                                                    foreach (var Engine in Engines)
                                                    {
                                                        if (engineValues.FirstOrDefault(o => o.ID == Engine.AttrId && o.Value.Id == Engine.AttrValueId.GetValueOrDefault()) != null)
                                                        {
                                                            list.Add(Engine);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// Returns two empty strings regardless of state.
        /// </summary>
        protected override string[] GetErrors()
        {
            return new string[] { "", "" };
        }

        /// <summary>
        /// Wraps a value with the attribute ID it belongs to, the category used for lookups, and a
        /// link to its parent level's wrapper, which OnRead and comparison follow upward.
        /// </summary>
        public class AliProductAttributeValue2Color : INotifyPropertyChanged
        {
            /// <summary>
            /// Keeps subscribers out of serialization when a formatter that honours this attribute
            /// serialises the object.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            private AliProductAttributeValue2 _value;

            /// <summary>
            /// Change is detected by reference, so assigning a different but equal value object
            /// still raises a notification.
            /// </summary>
            public AliProductAttributeValue2 Value
            {
                get { return _value; }
                set
                {
                    if (!ReferenceEquals(_value, value))
                    {
                        _value = value;
                        OnPropertyChanged("Value");
                    }
                }
            }



            private Boolean _isSelectItem;

            public Boolean IsSelectItem
            {
                get { return _isSelectItem; }
                set
                {
                    if (_isSelectItem != value)
                    {
                        _isSelectItem = value;
                        OnPropertyChanged("IsSelectItem");
                    }
                }
            }



            public AliProductAttributeValue2Color Superse { get; private set; }
            public long categoryId { get; set; }
            public long ID { get; set; }

            /// <summary>
            /// The second argument becomes the parent link, null for top-level entries such as the
            /// countries built by the outer constructor; categoryId is not set here.
            /// </summary>
            public AliProductAttributeValue2Color(AliProductAttributeValue2 value, AliProductAttributeValue2Color attrName, long id)
            {
                Superse = attrName;
                Value = value;
                ID = id;
            }

            /// <summary>
            /// Exposes the display text as a property for bindings; it is null when Value is null.
            /// </summary>
            public string Name => ToString();

            public override string ToString()
            {
                return Value?.ToString();
            }
        }


        /// <summary>
        /// Groups trim/engine pairs under one parent entry and lets one flag select or clear all of
        /// them.
        /// </summary>
        public class Four : INotifyPropertyChanged
        {
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }



            public Four(ObservableCollection<TrimEngines> trimEngines, AliProductAttributeValue2Color superse)
            {
                TrimEnginess = trimEngines;
                Superse = superse;
            }

            /// <summary>
            /// Counts the pairs currently selected, or 0 when there are none or the collection is
            /// null.
            /// </summary>
            public int Count => TrimEnginess?.Where(o => o.IsSelectItem).Count() ?? 0;

            private ObservableCollection<TrimEngines> _TrimEnginess;

            public ObservableCollection<TrimEngines> TrimEnginess
            {
                get { return _TrimEnginess; }
                set
                {
                    if (!Equals(_TrimEnginess, value))
                    {
                        _TrimEnginess = value;
                        OnPropertyChanged("TrimEnginess");
                    }
                }
            }

            private Boolean _IsSelectItem;

            public Boolean IsSelectItem
            {
                get { return _IsSelectItem; }
                // A new value is pushed to each pair when the collection passes the check; pairs
                // already at that value raise nothing, since their setter ignores unchanged
                // values.
                set
                {
                    if (_IsSelectItem != value)
                    {
                        _IsSelectItem = value;
                        OnPropertyChanged("IsSelectItem");
                        if (TrimEnginess.IsEmptyAndGreaterThanZero())
                        {
                            foreach (var trim in TrimEnginess)
                            {
                                trim.IsSelectItem = IsSelectItem;
                            }
                        }
                    }
                }
            }

            public AliProductAttributeValue2Color Superse { get; private set; }

            /// <summary>
            /// Shows only the parent's text when nothing is selected; otherwise appends the
            /// selected count using the format string, e.g. 3 selected pairs add the count 3 after
            /// a space.
            /// </summary>
            public override string ToString()
            {
                if (Count == 0)
                {
                    return Superse?.ToString();
                }
                return Superse?.ToString() + " " + string.Format("（已选{0}个）", Count);
            }
        }

        /// <summary>
        /// Pairs one trim entry with one engine entry under a shared parent and holds a selection
        /// flag that Four can set in bulk.
        /// </summary>
        public class TrimEngines : INotifyPropertyChanged
        {
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }


            public TrimEngines(AliProductAttributeValue2Color trim, AliProductAttributeValue2Color superse, AliProductAttributeValue2Color engines)
            {
                Trim = trim;
                Engines = engines;
                Superse = superse;
            }

            private Boolean _IsSelectItem;

            public Boolean IsSelectItem
            {
                get { return _IsSelectItem; }
                set
                {
                    if (_IsSelectItem != value)
                    {
                        _IsSelectItem = value;
                        OnPropertyChanged("IsSelectItem");
                    }
                }
            }

            public AliProductAttributeValue2Color Superse { get; private set; }
            public AliProductAttributeValue2Color Trim { get; private set; }
            public AliProductAttributeValue2Color Engines { get; private set; }

            /// <summary>
            /// Joins trim and engine text with a hyphen; a missing side contributes empty text,
            /// leaving only the hyphen and the other part.
            /// </summary>
            public override string ToString()
            {
                return Trim?.ToString() + "-" + Engines?.ToString();
            }
        }

        /// <summary>
        /// Rebuilds from the constructor arguments and clones of the country entries' values, so
        /// the copy gets fresh country wrappers but none of the selections, loaded lists or
        /// delegates.
        /// </summary>
        public override AliProductAttribute2 Clone()
        {
            return new AliProductAttribute2Button(Id, Names, AttributeShowTypeValue, InputType, KeyAttribute, Required, Visible, CountryValues.Select(v => v.Value.Clone()).ToList());
        }

        /// <summary>
        /// Lets callers raise the base attribute-changed notification after they have changed the
        /// data.
        /// </summary>
        public void IntegrationData()
        {
            OnAttributeChanged();
        }
    }
}
