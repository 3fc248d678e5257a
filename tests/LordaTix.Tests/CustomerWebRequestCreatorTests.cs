using System;
using System.IO;
using System.Net;
using LordaTix.Base;
using Xunit;

namespace LordaTix.Tests
{
    public class CustomerWebRequestCreatorTests
    {
        [Fact]
        public void FileRequestAnswersTheFileBytes()
        {
            string path = Path.GetTempFileName();
            byte[] content = { 0x89, 0x50, 0x4E, 0x47, 0x00, 0xFF };
            File.WriteAllBytes(path, content);
            WebRequest.RegisterPrefix("file", new CustomerWebRequestCreator());

#pragma warning disable SYSLIB0014
            using WebResponse response = WebRequest.Create(new Uri(path)).GetResponse();
#pragma warning restore SYSLIB0014
            using var read = new MemoryStream();
            response.GetResponseStream().CopyTo(read);

            Assert.Equal(content, read.ToArray());
            File.Delete(path);
        }
    }
}
