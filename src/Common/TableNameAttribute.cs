/*
 * Attributes that VSQLite reads by reflection to pick a table name and key column.
 */
using System;

namespace pelriLin.Common
{
    public class TableNameAttribute : Attribute
    {
        public TableNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }


    /// <summary>
    /// ExecuteEntity and CreateTable&lt;T&gt; take the key from a property marked with it, or the property that it names on the class.
    /// </summary>
    public class PrimaryKeyAttribute : Attribute
    {
        public PrimaryKeyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    public class SelfIncreaseKeyAttribute : Attribute
    {
    }
}
