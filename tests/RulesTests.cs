/*
 * Checks game rules that run without a scene: launch and impact zones from ZoneCalculator, the AES
 * encryption of the login token and the reading of gzip-compressed JSON bodies. Each fact calls
 * the static helper directly and compares its output with a fixed expectation, with zones
 * flattened by Cells so cell order does not matter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

// The rules that need no scene: zones, the login line's encryption and gzip bodies.
public class RulesTests
{
    /// <summary>
    /// Sorts the "x,y" strings as text, not as numbers, which is why "-1,0" comes before "-2,0" and
    /// "0,-1" in the expected strings; a cell produced twice would show twice.
    /// </summary>
    private static string Cells(IEnumerable<Point2D> zone)
    {
        return string.Join(" ", zone.Select(p => p.x + "," + p.y).OrderBy(s => s));
    }

    [Fact]
    public void LaunchZonesFollowTheirShapeAndRange()
    {
        // With ranges 1 to 2 around the origin, the cross holds both cells of each of the four
        // arms, 8 in all, and the centre is left out because the minimum range is 1.
        Assert.Equal("-1,0 -2,0 0,-1 0,-2 0,1 0,2 1,0 2,0", Cells(ZoneCalculator.generateZone(0, 0, 1, 2, ModelSpell.LaunchZoneTypeEnum.cross)));
        Assert.Equal("-1,-1 -1,1 1,-1 1,1", Cells(ZoneCalculator.generateZone(0, 0, 1, 1, ModelSpell.LaunchZoneTypeEnum.diagonal)));
        // "all" is a diamond between the two ranges: Manhattan distance 2 only.
        Assert.Equal("-1,-1 -1,1 -2,0 0,-2 0,2 1,-1 1,1 2,0", Cells(ZoneCalculator.generateZone(0, 0, 2, 2, ModelSpell.LaunchZoneTypeEnum.all)));
        // A square shape with ranges 1 to 3 is expected to yield no cell at all.
        Assert.Empty(ZoneCalculator.generateZone(0, 0, 1, 3, ModelSpell.LaunchZoneTypeEnum.square));
    }

    [Fact]
    public void ImpactZonesCenterOnTheTargetAndLinesRunAwayFromTheLauncher()
    {
        ModelSpell spell = new ModelSpell { zonetype = ModelSpell.ZoneTypeEnum.line, zonepo = 3 };
        // Launcher (5,0) and target (5,2) lie on the y axis, so a line of length 3 starts on the
        // target and runs on in +y: (5,2), (5,3), (5,4).
        Assert.Equal("5,2 5,3 5,4", Cells(ZoneCalculator.getImpactZone(spell, 5, 0, 5, 2)));
        spell.zonetype = ModelSpell.ZoneTypeEnum.singlecell;
        Assert.Equal("5,2", Cells(ZoneCalculator.getImpactZone(spell, 5, 0, 5, 2)));
        spell.zonetype = ModelSpell.ZoneTypeEnum.circle;
        spell.zonepo = 1;
        // Radius 1 around the target (5,2) gives the target and its four orthogonal neighbours;
        // the launcher at (0,0) plays no part.
        Assert.Equal("4,2 5,1 5,2 5,3 6,2", Cells(ZoneCalculator.getImpactZone(spell, 0, 0, 5, 2)));
        spell.zonetype = ModelSpell.ZoneTypeEnum.nozone;
        Assert.Empty(ZoneCalculator.getImpactZone(spell, 0, 0, 5, 2));
    }

    [Fact]
    public void TheLoginLineTokenDecryptsWithTheSessionSecret()
    {
        string secret = "0123456789abcdef";
        // The token is decrypted with plain AES ECB and PKCS7 padding, using the 16 UTF-8 bytes of
        // the secret as a 128-bit key, so the line must be Base64 ciphertext with no IV in it.
        string line = CryptoUtils.AESEncrypt("token-of-the-session", secret);
        using (Aes aes = Aes.Create())
        {
            aes.Key = Encoding.UTF8.GetBytes(secret);
            byte[] cipher = Convert.FromBase64String(line);
            Assert.Equal("token-of-the-session", Encoding.UTF8.GetString(aes.DecryptEcb(cipher, PaddingMode.PKCS7)));
        }
    }

    [Fact]
    public void GzipBodiesAreReadAsUtf8Json()
    {
        // The accented characters check that the inflated bytes are decoded as UTF-8.
        string json = "{\"name\":\"Épée\"}";
        MemoryStream compressed = new MemoryStream();
        // leaveOpen is true so that disposing the GZipStream writes the gzip trailer while the
        // MemoryStream stays usable for ToArray.
        using (GZipStream gzip = new GZipStream(compressed, CompressionMode.Compress, true))
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            gzip.Write(bytes, 0, bytes.Length);
        }
        Assert.Equal(json, CompressUtils.uncompressGZipJson(compressed.ToArray()));
    }
}
