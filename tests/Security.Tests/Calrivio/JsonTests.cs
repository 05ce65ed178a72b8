/*
 * Parses a small JSON document with SimpleJSON and reads a string, an array's count and a nested
 * number, which Value gives back as the text "7.5".
 */
using SimpleJSON;
using Xunit;

namespace Security.Tests.Calrivio
{
    public class JsonTests
    {
        [Fact]
        public void ParseReadsObjectsArraysAndValues()
        {
            JSONNode root = JSON.Parse("{\"name\":\"patch\",\"files\":[{\"size\":12},{\"size\":7.5}]}");
            Assert.Equal("patch", root["name"].Value);
            Assert.Equal(2, root["files"].Count);
            Assert.Equal("7.5", root["files"][1]["size"].Value);
        }
    }
}
