/*
 * AddIfNotContains skips an item already present, and ContainsAny is true when any given item is
 * in the list. EnumParse takes a flag that ignores case. FromEpoch reads milliseconds since 1970,
 * so 1000000000000 is 2001-09-09 01:46:40 UTC. ToJavaString keeps non-ASCII text.
 */
using System;
using System.Collections.Generic;
using SYVERIO.Util.Data;
using Xunit;

public class ExtensionsTests
{
	[Fact]
	public void ListEnumEpochAndJavaStringExtensions ()
	{
		var l = new List<int> { 1, 2 };
		l.AddIfNotContains (2);
		l.AddIfNotContains (3);
		Assert.Equal (new[] { 1, 2, 3 }, l);
		Assert.True (l.ContainsAny (new[] { 9, 3 }));
		Assert.False (l.ContainsAny (new List<int> { 7, 8 }));
		Assert.Equal (DBType.MySQL, EnumExtensions.EnumParse<DBType> ("mysql", true));
		Assert.Throws<ArgumentException> (() => EnumExtensions.EnumParse<DBType> ("mysql", false));
		Assert.Equal (new DateTime (2001, 9, 9, 1, 46, 40, DateTimeKind.Utc), 1000000000000L.FromEpoch ().ToUniversalTime ());
		Assert.Equal ("héllo", "héllo".ToJavaString ().ToString ());
	}
}
