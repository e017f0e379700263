/*
 * Tags a class, and only a class, with a 64-bit version number that is set once at construction.
 */
using System;

namespace GALMEZO.Database
{
    [AttributeUsage(AttributeTargets.Class)]
    class MigrationVersionAttribute : Attribute
    {
        public Int64 Version { get; private set; }
        public MigrationVersionAttribute(Int64 version)
        {
            Version = version;
        }
    }
}
