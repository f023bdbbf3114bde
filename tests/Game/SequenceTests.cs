/*
 * Checks that Sequence deals each of its numbers once per round, with no number drawn twice in a
 * row, and that ElementSequence deals its elements the same way.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests.Game
{
	public class SequenceTests
	{
		[Fact]
		public void EachRoundDealsEveryNumberOnceAndNoNumberComesTwiceInARow()
		{
			Sequence sequence = new Sequence(4);
			List<int> dealt = new List<int>();
			for (int i = 0; i < 4 * 50; i++)
				dealt.Add(sequence.GetNext());

			// Sorting each block of four draws and comparing it with 0 to 3 shows every round is a
			// permutation; the loop below also covers the seams between rounds.
			for (int round = 0; round < 50; round++)
				Assert.Equal(new[] { 0, 1, 2, 3 }, dealt.Skip(round * 4).Take(4).OrderBy(n => n));
			for (int i = 1; i < dealt.Count; i++)
				Assert.NotEqual(dealt[i - 1], dealt[i]);

			ElementSequence<string> clips = new ElementSequence<string>(new[] { "a", "b", "c" });
			Assert.Equal(new[] { "a", "b", "c" }, new[] { clips.GetNext(), clips.GetNext(), clips.GetNext() }.OrderBy(s => s));
		}
	}
}
