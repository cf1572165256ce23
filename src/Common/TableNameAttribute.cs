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
    /// ExecuteEntity reads Name from the class; CreateTable&lt;T&gt; only checks properties for it.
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
