/*
 * Describes a toy filter as string key-value data: a fixed name entry plus the accepted name
 * prefixes joined with commas, so {"ab", "cd"} yields "ab,cd".
 */
using System.Collections.Generic;

namespace Sytavan {
    public class NamePrefixToyFilter : IToyFilter {
		private string[] _prefixes = null;

        public NamePrefixToyFilter(string[] namePrefixes) {
			_prefixes = namePrefixes;
        }

        public NamePrefixToyFilter(string namePrefix) : this(new[] { namePrefix }) {
        }
        
        public IDictionary<string, string> GetDataDictionary() {
            return new Dictionary<string, string>()
            {
                {"name", "prefix"},
                {"prefixes", string.Join(",", _prefixes)}
            };
        }
    }
}
