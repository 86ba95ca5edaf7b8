// Stand-in for the Office shared library (Microsoft.Office.Core): a workbook's custom document
// properties as an in-memory named list, plus the two enums the add-in uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.Office.Core
{
    public enum MsoDocProperties
    {
        msoPropertyTypeString = 4
    }

    public enum MsoCTPDockPositionRestrict
    {
        msoCTPDockPositionRestrictNoChange = 1
    }

    /// <summary>Named list of properties. Lookup by a name that is not there throws ArgumentException.</summary>
    public class DocumentProperties : IEnumerable
    {
        private readonly List<DocumentProperty> _items = new List<DocumentProperty>();

        internal DocumentProperties() { }

        /// <summary>By name (exact match) or by 1-based position.</summary>
        public DocumentProperty this[object Index]
        {
            get
            {
                lock (_items)
                {
                    var name = Index as string;
                    if (name != null)
                    {
                        var found = _items.Find(p => p.Name == name);
                        if (found == null)
                            throw new ArgumentException("No document property named '" + name + "'.", "Index");
                        return found;
                    }
                    if (Index == null)
                        throw new ArgumentException("A property name or position is required.", "Index");
                    int i = Convert.ToInt32(Index, CultureInfo.InvariantCulture);
                    if (i < 1 || i > _items.Count)
                        throw new ArgumentException("No document property at position " + i + ".", "Index");
                    return _items[i - 1];
                }
            }
        }

        public DocumentProperty Add(string Name, bool LinkToContent, object Type = null, object Value = null, object LinkSource = null)
        {
            if (string.IsNullOrEmpty(Name))
                throw new ArgumentException("A property name is required.", "Name");
            // Linked properties are refused here, while Office accepts LinkToContent and links the
            // property to the content named by LinkSource.
            if (LinkToContent)
                throw new NotSupportedException("Linked document properties are not supported by the stand-in.");
            if (Type is MsoDocProperties && (MsoDocProperties)Type == MsoDocProperties.msoPropertyTypeString && Value != null)
                Value = Convert.ToString(Value, CultureInfo.InvariantCulture);
            lock (_items)
            {
                if (_items.Exists(p => p.Name == Name))
                    throw new ArgumentException("A document property named '" + Name + "' already exists.", "Name");
                var prop = new DocumentProperty(this, Name, Value);
                _items.Add(prop);
                return prop;
            }
        }

        /// <summary>Enumerates a snapshot, so Delete inside a foreach is safe.</summary>
        public IEnumerator GetEnumerator()
        {
            lock (_items) return _items.ToArray().GetEnumerator();
        }

        internal void Remove(DocumentProperty prop)
        {
            lock (_items) _items.Remove(prop);
        }
    }

    public class DocumentProperty
    {
        private readonly DocumentProperties _owner;

        internal DocumentProperty(DocumentProperties owner, string name, object value)
        {
            _owner = owner;
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Name and Value are read-only here, while Office lets code set both on an existing custom
        /// property.
        /// </summary>
        public object Value { get; private set; }

        /// <summary>Removes the property from its list; deleting twice does nothing.</summary>
        public void Delete()
        {
            _owner.Remove(this);
        }
    }
}
