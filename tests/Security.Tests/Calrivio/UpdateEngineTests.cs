using System;
using System.Collections.Generic;
using System.IO;
using calrivio;
using Xunit;

namespace Security.Tests.Calrivio
{
    public class UpdateEngineTests
    {
        [Fact]
        public void XmlPathReaderWalksIndexesAndAttributes()
        {
            XMLNode root = new XmlParser().Parse(
                "\uFEFF<Root><ServiceEntry><Service name=\"a\" value=\"1\"/><Service name=\"b\" value=\"x\"/></ServiceEntry></Root>");

            Assert.Equal(2, root.GetNodeList("Root>0>ServiceEntry>0>Service").Count);
            Assert.NotNull(root.GetNode("Root>0>ServiceEntry>0"));
            string name = "";
            Assert.True(root.GetXmlChildAttributeString("Root>0>ServiceEntry>0>Service>1>@name", ref name));
            Assert.Equal("b", name);
            int n = 7;
            Assert.True(root.GetXmlChildAttributeInt("Root>0>ServiceEntry>0>Service>0>@value", ref n));
            Assert.Equal(1, n);
            Assert.False(root.GetXmlChildAttributeInt("Root>0>ServiceEntry>0>Service>1>@value", ref n));
            Assert.False(root.GetXmlChildAttributeString("Root>0>ServiceEntry>0>Service>2>@name", ref name));
            Assert.Equal("b", name);
            Assert.Null(root.GetNodeList("Root>0>Missing"));
            Assert.Null(new XmlParser().Parse("<Root><open></Root>"));
        }
    }
}
