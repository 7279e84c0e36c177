/*
 * Json.Parse gives objects as Dictionary<string, object> and arrays as List<object>, with every
 * scalar as a string: numbers and true as their text, and null as null. The static
 * RemoveSurroundingQuotes flag decides whether string values keep their quotes; it is set before
 * each parse and left true.
 */
using System.Collections.Generic;
using SYVERIO.Util.Data;
using Xunit;

public class JsonTests
{
	[Fact]
	public void ParsesObjectsAndArraysIntoDictionariesAndLists ()
	{
		const string data = "{\"name\":\"Ann\",\"age\":31,\"tags\":[\"a\",\"b\"],\"inner\":{\"ok\":true},\"rows\":[{\"id\":7}]}";
		Json.RemoveSurroundingQuotes = false;
		var quoted = (Dictionary<string, object>)Json.Parse (data);
		Assert.Equal ("\"Ann\"", quoted ["name"]);
		Json.RemoveSurroundingQuotes = true;
		var d = (Dictionary<string, object>)Json.Parse (data);
		Assert.Equal ("Ann", d ["name"]);
		Assert.Equal ("31", d ["age"]);
		Assert.Equal (new List<object> { "a", "b" }, d ["tags"]);
		Assert.Equal ("true", ((Dictionary<string, object>)d ["inner"]) ["ok"]);
		Assert.Equal ("7", ((Dictionary<string, object>)((List<object>)d ["rows"]) [0]) ["id"]);
		Assert.Equal (new List<object> { "1", "x", "", new List<object> { "2" }, null }, Json.Parse ("[1,\"x\",\"\",[2],null]"));
	}
}
