/*
 * Checks WhisperUtils.languageId in both directions, plus TranscribeTask's fields and its equals
 * comparison.
 */
using System;
using Xunit;

namespace Whisper.Tests
{
	public class WhisperUtilsTests
	{
		[Fact]
		public void languageIdRoundTrips()
		{
			// The code's characters are packed with the first in the low byte: 'e' is 0x65 and 'n'
			// is 0x6E. An empty code maps to 0 and 0 maps back to null, while a five-character
			// code throws ArgumentOutOfRangeException.
			Assert.Equal(0x6E65u, WhisperUtils.languageId("en"));
			Assert.Equal("en", WhisperUtils.languageId(0x6E65u));
			Assert.Equal(0u, WhisperUtils.languageId(""));
			Assert.Null(WhisperUtils.languageId(0u));
			Assert.Throws<ArgumentOutOfRangeException>(() => WhisperUtils.languageId("abcde"));
		}

		[Fact]
		public void transcribeTaskKeepsTaskAndLanguage()
		{
			var task = new TranscribeTask(eTask.Translate, "haw");
			Assert.Equal(eTask.Translate, task.task);
			Assert.Equal("haw", task.language);
			// equals compares both the task and the language, so changing only the task makes two
			// otherwise equal values unequal.
			Assert.True(task.equals(new TranscribeTask(eTask.Translate, "haw")));
			Assert.False(task.equals(new TranscribeTask(eTask.Transcribe, "haw")));
			Assert.Null(TranscribeTask.defaults().language);
		}
	}
}
