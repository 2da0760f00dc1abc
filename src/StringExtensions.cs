using UnityEngine;

public static class StringExtensions
{
    public static string UnescapeXML(this string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return s;
        }
        string result = s;
        result = result.Replace("&apos;", "'");
        result = result.Replace("&quot;", "\"");
        result = result.Replace("&gt;", ">");
        result = result.Replace("&lt;", "<");
        // &amp; is replaced last so that "&amp;lt;" becomes "&lt;" and is not unescaped a second
        // time into "<".
        result = result.Replace("&amp;", "&");

        return result;
    }
}
