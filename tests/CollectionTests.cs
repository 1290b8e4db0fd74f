/*
 * Checks that NullableDictionary takes null as a key: absent at first, then holding 5 beside key
 * "a" without either lookup disturbing the other.
 */
using QuataVik.Utils;
using Xunit;

namespace QuataVik.FlexibleTreeView.Tests
{
    public class CollectionTests
    {
        [Fact]
        public void NullableDictionaryKeepsAValueUnderTheNullKey()
        {
            var map = new NullableDictionary<string, int>();
            Assert.False(map.ContainsKey(null));
            map[null] = 5;
            map["a"] = 1;
            Assert.True(map.TryGetValue(null, out var value));
            Assert.Equal(5, value);
            Assert.Equal(1, map["a"]);
        }
    }
}
