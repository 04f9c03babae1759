/*
 * Inflates a whole gzip byte array in memory and decodes it as UTF-8 text; API uses it for
 * responses marked gzip.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

public class CompressUtils {

    public static string uncompressGZipJson(byte[] compressedJson) {

        string resultString = null;
        using (var compressedStream = new MemoryStream (compressedJson, false)) {
            using (var resultStream = new MemoryStream()) {

                using (var gzipStream = new GZipStream(compressedStream, CompressionMode.Decompress)) {
                    // Malformed gzip input makes this throw, and nothing here catches it.
                    gzipStream.CopyTo(resultStream);
                    resultStream.Position = 0;
                    resultString = Encoding.UTF8.GetString(resultStream.ToArray ());
                }
            }    
        }
        return resultString;
    }

}
