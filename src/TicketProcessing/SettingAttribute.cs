/*
 * Attribute holding a section name and a description for a single field; the category argument is
 * stored as Section.
 */
using System;
using ElvoLia.Database.Data;

namespace TicketProcessing
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    internal sealed class SettingAttribute : Attribute
    {
        internal readonly string Section;
        internal readonly string Description;
        internal SettingAttribute(string category, string description)
        {
            Section = category;
            Description = description;
        }
    }
}
