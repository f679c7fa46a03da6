/*
 * Deserialises a ModelVersion from DataContract XML in the Whisper namespace and checks its
 * display string, which combines the size, the multilingual flag and a suffix derived from
 * tensorCompression, here q8 for 1.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using Xunit;

namespace Whisper.Tests
{
	public class ModelVersionTests
	{
		[Fact]
		public void readsFromDataContract()
		{
			const string xml = "<ModelVersion xmlns=\"http://schemas.datacontract.org/2004/07/Whisper\">"
				+ "<multilingual>true</multilingual><size>Medium</size><tensorCompression>1</tensorCompression>"
				+ "</ModelVersion>";
			var serializer = new DataContractSerializer(typeof(ModelVersion));
			var version = (ModelVersion)serializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(xml)));

			Assert.Equal("Whisper Medium multilingual, q8", version.ToString());
		}
	}
}
