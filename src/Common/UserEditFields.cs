/*
 * Tells whether a configuration field name or attribute name is one the user may edit, by checking
 * it against fixed lists. The lists live on a single shared instance that is created on first use.
 * Instance uses double-checked locking, so concurrent first calls still create only one object.
 */
using System.Collections.Generic;
using System.Linq;

namespace ConfiguradorDalriren.Common
{
    /// <summary>
    /// Clase para obtener si un campo es parte de la lista EditableBoxes
    /// </summary>
    public class UserEditFields
    {
        private static volatile UserEditFields instance;
        private static object syncInst = new object();

        /// <summary>
        /// Matching is exact and case-sensitive, and the lists are public, so callers can change
        /// them at run time.
        /// </summary>
        public List<string> editFields = new List<string> { "DBServerName", "DBUserName", "DBPassword", "DBPassword_crypto" };
        public List<string> editAttributes = new List<string> { "value" };

        public static UserEditFields Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncInst)
                    {
                        if (instance == null)
                        {
                            instance = new UserEditFields();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// A null argument returns false, since no entry in the list is null.
        /// </summary>
        public bool checkEditField(string field)
        {
            string fieldEdit = editFields.Where(x => x.Equals(field)).FirstOrDefault();
            return fieldEdit != null;
        }

        public bool checkEditAttribute(string attr)
        {
            string fieldEdit = editAttributes.Where(x => x.Equals(attr)).FirstOrDefault();
            return fieldEdit != null;
        }
    }
}
