using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;
using System;
using System.IO;

namespace LanroLia.Library.Utils
{
    public static class FileStreamingHelper
    {
        /// <summary>
        /// Stream http request to local filesystem
        /// </summary>
        /// <param name="request">httprequest containing multipart request</param>
        /// <param name="path">absolute path to save location</param>
        public static string StreamFile(this HttpRequest request, string path)
        {
            // Stays empty when no file section is found, so an empty return means nothing was
            // saved.
            string fullpath = string.Empty;
            try
            {
                // Every failure is caught below and an empty string is returned in place of the path.
                if (!MultipartRequestHelper.IsMultipartContentType(request.ContentType))
                {
                    throw new Exception($"Expected a multipart request, but got {request.ContentType}");
                }

                var boundary = MultipartRequestHelper.GetBoundary(
                    MediaTypeHeaderValue.Parse(request.ContentType), 70);
                var reader = new MultipartReader(boundary, request.Body);

                var section = reader.ReadNextSectionAsync().Result;
                while (section != null)
                {
                    if (ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out var contentDisposition))
                    {
                        // This check assumes that there's a file
                        // present in the multipart body. Multipart bodies don't
                        // have to contain files.
                        if (MultipartRequestHelper.HasFileContentDisposition(contentDisposition))
                        {
                            // GetFileName drops any directory part sent by the client, e.g.
                            // "../a/b.txt" becomes "b.txt".
                            var fileName = Path.GetFileName(contentDisposition.FileName.Value);
                            fullpath = Path.Combine(path, fileName);

                            var basePath = string.IsNullOrEmpty(path)
                                ? Directory.GetCurrentDirectory()
                                : Path.GetFullPath(path);
                            // The trailing separator stops a sibling such as /data/up2 from
                            // passing the prefix test for /data/up.
                            var baseDir = Path.TrimEndingDirectorySeparator(basePath) + Path.DirectorySeparatorChar;
                            var targetPath = Path.GetFullPath(Path.Combine(basePath, fileName));
                            // Empty names, and targets that resolve outside the base directory,
                            // are refused before any file is created.
                            if (string.IsNullOrEmpty(fileName) ||
                                !targetPath.StartsWith(baseDir, StringComparison.Ordinal))
                            {
                                throw new Exception($"Invalid file name {contentDisposition.FileName.Value}");
                            }

                            // An existing file with the same name is overwritten. Only the first
                            // file section is saved, because break stops reading further sections.
                            using (var fileStream = System.IO.File.Create(fullpath))
                            {
                                section.Body.CopyToAsync(fileStream).Wait();
                                break;
                            }
                        }
                    }

                    // Drain any remaining section body that hasn't been consumed and
                    // read the headers for the next section.
                    section = reader.ReadNextSectionAsync().Result;
                }

                return fullpath;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
