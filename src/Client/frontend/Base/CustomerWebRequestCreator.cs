using System;
using System.IO;
using System.Net;

namespace LordaTix.Base;

/// <summary>
/// file: 请求的处理，返回该文件的内容
/// </summary>
public class CustomerWebRequestCreator : IWebRequestCreate
{
    public WebRequest Create(Uri uri)
    {
        return new FileRequest(uri);
    }

    private class FileRequest : WebRequest
    {
        private readonly Uri _uri;

        public FileRequest(Uri uri)
        {
            _uri = uri;
        }

        public override Uri RequestUri => _uri;

        public override WebResponse GetResponse()
        {
            return new FileResponse(_uri, File.ReadAllBytes(_uri.LocalPath));
        }
    }

    private class FileResponse : WebResponse
    {
        private readonly Uri _uri;
        private readonly byte[] _content;

        public FileResponse(Uri uri, byte[] content)
        {
            _uri = uri;
            _content = content;
        }

        public override Uri ResponseUri => _uri;

        public override long ContentLength => _content.Length;

        public override Stream GetResponseStream()
        {
            return new MemoryStream(_content, false);
        }
    }
}
