/*
 * Finds the types in this assembly that carry ShowDialogCustomAttribute and groups their
 * attributes by category, so that a data type name can be mapped to a form type name. The
 * constructor builds this map once by reflection. GetInfo exposes the map, and
 * GetFormTypeFromDataType searches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace WinSDK.Client
{
    public class ShowDialogCustomAttribute : Attribute
    {
        private int _categoryIndex = 0;
        private int _index = 0;
        private string _description;
        /// <summary>
        /// A value that is negative or equal to Int32.MaxValue is ignored, and the previous value
        /// (0 by default) stays.
        /// </summary>
        public int CategoryIndex { get { return _categoryIndex; } set { if (value >= 0 && value < Int32.MaxValue) _categoryIndex = value; } }
        public int Index { get { return _index; } set { if (value >= 0 && value < Int32.MaxValue) _index = value; } }
        public string Description { get { return _description; } set { _description = value; } }

        private Type dataType;
        public Type DataType { get { return dataType; } set { dataType = value; } }

        private Type formType;
        public Type FormType { get { return formType; } set { formType = value; } }

    }

    internal class FormTypeHelper : IFormTypeHelper
    {
        public FormTypeHelper()
        {
            this.Init();
        }

        private void Init()
        {
            this.DataTypeWithFormType = new Dictionary<int, List<ShowDialogCustomAttribute>>();
            var typesWithMyAttribute =
                from t in Assembly.GetAssembly(typeof(FormTypeHelper)).GetTypes()
                where t.GetCustomAttributes(typeof(ShowDialogCustomAttribute), false).Count() > 0
                select t;

            foreach (Type formType in typesWithMyAttribute)
            {
                // The exact type test leaves out subclasses of the attribute. A type that carries
                // only a subclass passes the query above but is skipped by the check below.
                object[] attributes = formType.GetCustomAttributes(false)
                    .Where(prop => prop.GetType() == typeof(ShowDialogCustomAttribute))
                    .ToArray();

                if (!attributes.Any())
                    continue;

                // Only the first matching attribute of a type is used. A category's list is
                // created when it is first needed.
                ShowDialogCustomAttribute attribute = (ShowDialogCustomAttribute)attributes[0];
                if (DataTypeWithFormType.ContainsKey(attribute.CategoryIndex) == false)
                {
                    DataTypeWithFormType[attribute.CategoryIndex] = new List<ShowDialogCustomAttribute>();
                }
                DataTypeWithFormType[attribute.CategoryIndex].Add(attribute);
            }


        }

        public Dictionary<int, List<ShowDialogCustomAttribute>> DataTypeWithFormType = null;

        /// <summary>
        /// Returns the field's dictionary itself, so changes made by a caller affect later lookups.
        /// </summary>
        public Dictionary<int, List<ShowDialogCustomAttribute>> GetInfo()
        {
            return this.DataTypeWithFormType;
        }

        public string GetFormTypeFromDataType(string dataType)
        {
            if (string.IsNullOrEmpty(dataType))
            {
                throw new Exception("Parameter dataType is null");
            }
            else
            {
                foreach (var item in this.DataTypeWithFormType)
                {
                    // Compares the short Name, not the namespace-qualified name. The first match
                    // in dictionary enumeration order wins.
                    var query = item.Value.Where(p => p.DataType.Name.Equals(dataType)).ToList();
                    if (query.Count() > 0)
                    {
                        return query[0].FormType.FullName;
                    }
                }
            }
            // Reached when no attribute's DataType has that name.
            return null;
        }

    }
}
