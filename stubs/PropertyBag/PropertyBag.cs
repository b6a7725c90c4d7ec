// Stand-in for the Flobbster.Windows.Forms PropertyBag library, which is not served here: only the members the viewer calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

namespace Flobbster.Windows.Forms
{
    /// <summary>
    /// One property shown by a PropertyBag: name, type, category and description for the grid,
    /// a default value, and the caller's own object behind the property.
    /// </summary>
    public class PropertySpec
    {
        internal readonly string Name;
        internal readonly Type Type;
        internal readonly string Category;
        internal readonly string Description;
        internal readonly object DefaultValue;
        internal readonly Type EditorType;
        internal readonly Type ConverterType;

        public PropertySpec(string name, Type type, string category, string description, object defaultValue, object propertyObject)
            : this(name, type, category, description, defaultValue, propertyObject, null, null)
        {
        }

        public PropertySpec(string name, Type type, string category, string description, object defaultValue, object propertyObject,
                            Type editor, Type typeConverter)
        {
            Name = name;
            Type = type;
            Category = category;
            Description = description;
            DefaultValue = defaultValue;
            PropertyObject = propertyObject;
            EditorType = editor;
            ConverterType = typeConverter;
        }

        /// <summary>The caller's object behind this property; the GetValue/SetValue handlers read and write it.</summary>
        public object PropertyObject { get; set; }
    }

    public class PropertySpecEventArgs : EventArgs
    {
        public PropertySpecEventArgs(PropertySpec property, object value)
        {
            Property = property;
            Value = value;
        }

        public PropertySpec Property { get; private set; }

        public object Value { get; set; }
    }

    public delegate void PropertySpecEventHandler(object sender, PropertySpecEventArgs e);

    /// <summary>
    /// A component whose properties are the specs in Properties. It describes itself to a
    /// PropertyGrid; the grid's reads raise GetValue and its edits raise SetValue, so the values
    /// live wherever the handlers keep them.
    /// </summary>
    public class PropertyBag : ICustomTypeDescriptor
    {
        public PropertyBag()
        {
            Properties = new List<PropertySpec>();
        }

        public List<PropertySpec> Properties { get; private set; }

        public event PropertySpecEventHandler GetValue;

        public event PropertySpecEventHandler SetValue;

        /// <summary>Asks the GetValue handlers; without one the spec's default value is shown.</summary>
        internal object ReadValue(PropertySpec spec)
        {
            PropertySpecEventArgs e = new PropertySpecEventArgs(spec, spec.DefaultValue);
            if (GetValue != null)
                GetValue(this, e);
            return e.Value;
        }

        internal void WriteValue(PropertySpec spec, object value)
        {
            if (SetValue != null)
                SetValue(this, new PropertySpecEventArgs(spec, value));
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            List<PropertyDescriptor> descriptors = new List<PropertyDescriptor>();
            foreach (PropertySpec spec in Properties)
            {
                List<Attribute> specAttributes = new List<Attribute>();
                specAttributes.Add(new CategoryAttribute(spec.Category));
                specAttributes.Add(new DescriptionAttribute(spec.Description));
                if (spec.EditorType != null)
                    specAttributes.Add(new EditorAttribute(spec.EditorType, typeof(UITypeEditor)));
                if (spec.ConverterType != null && typeof(TypeConverter).IsAssignableFrom(spec.ConverterType))
                    specAttributes.Add(new TypeConverterAttribute(spec.ConverterType));
                descriptors.Add(new SpecDescriptor(this, spec, specAttributes.ToArray()));
            }
            return new PropertyDescriptorCollection(descriptors.ToArray());
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            return ((ICustomTypeDescriptor)this).GetProperties(new Attribute[0]);
        }

        AttributeCollection ICustomTypeDescriptor.GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
        string ICustomTypeDescriptor.GetClassName() { return TypeDescriptor.GetClassName(this, true); }
        string ICustomTypeDescriptor.GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
        TypeConverter ICustomTypeDescriptor.GetConverter() { return TypeDescriptor.GetConverter(this, true); }
        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() { return null; }
        object ICustomTypeDescriptor.GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() { return TypeDescriptor.GetEvents(this, true); }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) { return this; }

        /// <summary>Describes one spec to the grid and routes its value through the bag's events.</summary>
        private class SpecDescriptor : PropertyDescriptor
        {
            private readonly PropertyBag _bag;
            private readonly PropertySpec _spec;

            public SpecDescriptor(PropertyBag bag, PropertySpec spec, Attribute[] attributes) : base(spec.Name, attributes)
            {
                _bag = bag;
                _spec = spec;
            }

            public override Type ComponentType { get { return typeof(PropertyBag); } }
            public override bool IsReadOnly { get { return false; } }
            public override Type PropertyType { get { return _spec.Type; } }

            public override object GetValue(object component) { return _bag.ReadValue(_spec); }

            public override void SetValue(object component, object value)
            {
                _bag.WriteValue(_spec, value);
                OnValueChanged(component, EventArgs.Empty);
            }

            public override bool CanResetValue(object component)
            {
                return _spec.DefaultValue != null && !_spec.DefaultValue.Equals(GetValue(component));
            }

            public override void ResetValue(object component) { SetValue(component, _spec.DefaultValue); }

            /// <summary>
            /// Always false in this stub, so a PropertyGrid never shows an edited value in bold as
            /// changed from its default; the library compares the value it reads with the spec's
            /// default value.
            /// </summary>
            public override bool ShouldSerializeValue(object component) { return false; }
        }
    }
}
