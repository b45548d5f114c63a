/*
 * Converts boxed decimal values to float with Convert.ToSingle, which may round them. Other values
 * need no update, and Update returns null for them.
 */
using Configurer.CommonObjects.Interfaces;
using System;

namespace Configurer.CommonObjects.Helpers
{
    public static class ValueUpdater
    {   
        public static bool IsNeedToUpdate(object value)
        {
            if (value is decimal)
                return true;

            return false;
        }

        public static object Update(object value)
        {
            if (value is decimal)
                return Convert.ToSingle(value);

            return null;
        }
    }
}
