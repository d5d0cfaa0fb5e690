/*
 * Looks up localized strings from the embedded Phrases resources through one shared
 * ResourceManager.
 */
namespace IxdaLor.ERP.Core.Resources {
    using System.Globalization;
    using System.Resources;
    
    public static class Phrases {
        private static readonly ResourceManager Manager = new ResourceManager("IxdaLor.ERP.Core.Resources.Phrases", typeof(Phrases).Assembly);
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                return Manager;
            }
        }

        public static string Get(string key, CultureInfo culture = null) {
            string rVal = null;
            // Blank keys skip the lookup and return null; a null culture makes GetString use the
            // current UI culture.
            if(!string.IsNullOrWhiteSpace(key))
            rVal = Manager.GetString(key, culture);
            return rVal;
        }
    }
}
