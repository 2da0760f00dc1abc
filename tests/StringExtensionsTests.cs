/*
 * Checks that UnescapeXML decodes the five XML entities in a single pass.
 */
using Xunit;

public class StringExtensionsTests
{
	[Fact]
	public void UnescapeXMLTurnsEntitiesIntoTheirCharactersOnce()
	{
		Assert.Equal("<a href=\"x\">&'</a>", "&lt;a href=&quot;x&quot;&gt;&amp;&apos;&lt;/a&gt;".UnescapeXML());
		Assert.Equal("&lt;", "&amp;lt;".UnescapeXML());
	}
}
