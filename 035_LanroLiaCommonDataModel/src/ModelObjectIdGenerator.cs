/*
 * Generates new ids as GUIDs in hyphenated 36-character form.
 */
using System;

namespace LanroLia.Common.Data.Model
{
    public class ModelObjectIdGenerator
    {
        public static string Generate()
        {
            return Guid.NewGuid().ToString("D");
        }
    }
}
