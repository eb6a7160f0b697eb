/*
 * Encrypts a JSON string with AES-256 in CBC mode under a fixed key and a fresh 16-character IV,
 * then Base64-encodes the ciphertext. savaData writes the IV and the Base64 text to a file, each
 * behind a 4-byte length prefix. getData reads that same layout back and reverses every step.
 * EncryptAesBase64 and DecryptAesBase64 wrap the byte-level EncryptAes and DecryptAes. The IV
 * string has to travel with the ciphertext, because decryption cannot work without it. GetInstance
 * lazily creates one component on its own GameObject and reuses it.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.IO.IsolatedStorage;

/// <summary>Class <c>EncryptionManager</c> データ暗号化処理クラス</summary>
public class EncryptionManager : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Stays null until the first GetInstance call and is reused afterwards.
    /// </summary>
    private static EncryptionManager _instance;

    /// <summary>
    /// exampleの鍵でのEncryptionManager制作をした場合は、鍵の情報を更新する
    /// </summary>
    static readonly string EncryptKey = "REPLACE_WITH_32_BYTE_SECRET_KEY!";
    /// <summary>
    /// Length of each IV. Each character of PasswordChars is a single-byte ASCII letter or digit,
    /// so 16 characters give the 16 UTF-8 bytes that the 128-bit block size requires.
    /// </summary>
    static readonly int EncryptPasswordCount = 16;
    static readonly string PasswordChars = "N6gLjj0TJ56SQYIcqo1o7mlLI3qUWt7v9SUoD34QyE94Y2T3lkg365C7ermt0U8Q";
    /// <summary>
    /// Cached once and used as the modulus when CreatePassword picks characters.
    /// </summary>
    static readonly int PasswordCharsLength = PasswordChars.Length;

    /// <summary>
    /// EncryptionManagerをsingleton型で返す処理
    /// </summary>
    public static EncryptionManager GetInstance()
    {
        // Unity's overloaded == also returns true once the component's GameObject has been
        // destroyed, so a fresh one is created in that case too.
        if (_instance == null)
        {
            _instance = new UnityEngine.GameObject("EncryptionManager").AddComponent<EncryptionManager>();
        }
        return _instance;
    }

    /// <summary>
    /// 端末にjsonデータを暗号化したバイナリで保存する
    /// </summary>
    /// <param name="json">端末内に書き込むjson</param>
    /// <param name="savePath">書き込み場所のパス</param>
    public void savaData(string json, string savePath)
    {
        string iv, base64;
        // json->json暗号化、暗号化に使用した乱数->ivを作って返す
        this.EncryptAesBase64(json, out iv, out base64);
        byte[] outBytes = Encoding.UTF8.GetBytes(base64);
        byte[] ivBytes = Encoding.UTF8.GetBytes(iv);
        // FileMode.Create truncates an existing file, so bytes from an earlier, longer save cannot
        // linger after the new data.
        using (FileStream fs = new FileStream(savePath, FileMode.Create, FileAccess.Write))
        {
            using (BinaryWriter bw = new BinaryWriter(fs))
            {
                // BinaryWriter writes each Int32 as 4 little-endian bytes. A 16-byte IV and 24
                // Base64 characters therefore make a file of 4+16+4+24 = 48 bytes, and getData
                // reads it back in exactly this order.
                bw.Write(ivBytes.Length);
                bw.Write(ivBytes);
                bw.Write(outBytes.Length);
                bw.Write(outBytes);
            }
        }
    }

    /// <summary>
    /// 端末から読み込んで、バイナリデータをデコードしてjsonの中身を文字列で返す処理
    /// </summary>
    /// <param name="getPath">端末内から読み込むパス</param>
    public string getData(string getPath)
    {
        byte[] src = null;
        byte[] iv = null;
        string json = string.Empty;
        try
        {
            using (var bytestr = new FileStream(getPath, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(bytestr))
                {
                    // ReadInt32 throws EndOfStreamException when fewer than 4 bytes remain.
                    // ReadBytes instead returns fewer bytes than requested.
                    int readSize = reader.ReadInt32();
                    iv = reader.ReadBytes(readSize);
                    readSize = reader.ReadInt32();
                    src = reader.ReadBytes(readSize);
                }
            }
            var base64 = System.Text.Encoding.UTF8.GetString(src);
            var ivString = System.Text.Encoding.UTF8.GetString(iv);
            this.DecryptAesBase64(base64, ivString, out json);
        }
        catch (IsolatedStorageException)
        {
            // On either caught exception, the path is overwritten with an encrypted empty string
            // and string.Empty is returned, so the next read finds a file in the same layout. Any
            // other exception type propagates to the caller.
            this.savaData(string.Empty, getPath);
        }
        catch (EndOfStreamException)
        {
            this.savaData(string.Empty, getPath);
        }
        return json;
    }

    /// <summary>
    /// 暗号化したjsonをPlayerPrefsに保存したりしてjsonの情報を外に出したくない
    /// 場合に使用する処理
    /// </summary>
    /// <param name="json">暗号化したいjSON</param>
    /// <param name="iv">暗号化に利用した乱数を取得する->EncryptionManager内に置かないため引数</param>
    /// <param name="base64">暗号化したjsonを格納する->EncryptionManager内に置かないため引数</param>
    public void EncryptAesBase64(string json, out string iv, out string base64)
    {
        // For an empty json, PKCS7 still emits one full padding block: 16 ciphertext bytes, which
        // become 24 Base64 characters.
        var src = Encoding.UTF8.GetBytes(json);
        byte[] dst;
        EncryptAes(src, out iv, out dst);
        base64 = Convert.ToBase64String(dst);
    }

    /// <summary>
    /// 暗号化したjsonを復号化する処理 -> 復号化には暗号化に使用した乱数が必要
    /// </summary>
    /// <param name="base64"></param>暗号化したjsonを入力する
    /// <param name="iv">暗号化で使用した乱数を入力する</param>
    /// <param name="json">復号化したjsonを</param>
    public void DecryptAesBase64(string base64, string iv, out string json)
    {
        var src = Convert.FromBase64String(base64);
        byte[] dst;
        DecryptAes(src, iv, out dst);
        // DecryptAes sizes its buffer to the ciphertext length, so the bytes past the plaintext
        // stay zero; Trim removes them. Any NUL characters at either end of the original json are
        // stripped as well.
        json = Encoding.UTF8.GetString(dst).Trim('\0');
    }

    /// <summary>
    /// 暗号化の処理を行う事ができるパブリック関数
    /// </summary>
    /// <param name="src">入力(json)->setterの働き Byte型に暗号化したいjsonを変換してから渡す</param>
    /// <param name="iv">暗号化に使用する乱数を文字型で取得する</param>
    /// <param name="dst">暗号化した文字をByteでgetterの働きで暗号化を行う</param>
    public void EncryptAes(byte[] src, out string iv, out byte[] dst)
    {
        // IV（初期化ベクトル）はそのたびにランダムで作成しないとまずい
        iv = this.CreatePassword(EncryptPasswordCount);

        dst = null;
        // RijndaelManaged with a 128-bit block is AES. KeySize 256 means EncryptKey must encode to
        // exactly 32 UTF-8 bytes.
        using (var aes = new RijndaelManaged())
        {
            aes.Padding = PaddingMode.PKCS7;
            aes.Mode = CipherMode.CBC;
            aes.KeySize = 256;
            aes.BlockSize = 128;

            // かなり強制的だが、鍵はせめて256bitの大きさを指定する(何か指定しておかないと起動が出来なかった)
            var key = Encoding.UTF8.GetBytes(EncryptKey);
            // DecryptAes converts the IV string with the same UTF-8 encoding, so both sides derive
            // identical IV bytes.
            var ivx = Encoding.UTF8.GetBytes(iv);

            using (var encryptor = aes.CreateEncryptor(key, ivx))
            {
                using (var memStream = new MemoryStream())
                {
                    using (var crypto = new CryptoStream(memStream, encryptor, CryptoStreamMode.Write))
                    {
                        crypto.Write(src, 0, src.Length);
                        // FlushFinalBlock appends the PKCS7 padding before the buffer is copied.
                        // Output length is the input rounded up to the next multiple of 16: 20
                        // bytes give 32, and 32 bytes give 48.
                        crypto.FlushFinalBlock();
                        dst = memStream.ToArray();
                    }
                }
            }
        }
    }

    /// <summary>
    /// 復号化の処理を行う事ができるパブリック関数
    /// </summary>
    /// <param name="src">入力 2進コードで暗号化されたデータを格納している</param>
    /// <param name="iv">暗号化に使用する乱数を文字型で取得する</param>
    /// <param name="dst">復号化した文字をByteでgetterの働きで暗号化を行う</param>
    public void DecryptAes(byte[] src, string iv, out byte[] dst)
    {
        // Ciphertext is never shorter than the plaintext, so this buffer always fits the result.
        // For example, 32 ciphertext bytes from 20 plaintext bytes leave 12 trailing zeros.
        dst = new byte[src.Length];
        using (var aes = new RijndaelManaged())
        {
            aes.Padding = PaddingMode.PKCS7;
            aes.Mode = CipherMode.CBC;
            aes.KeySize = 256;
            aes.BlockSize = 128;

            var key = Encoding.UTF8.GetBytes(EncryptKey);
            var ivx = Encoding.UTF8.GetBytes(iv);

            using (var decryptor = aes.CreateDecryptor(key, ivx))
            {
                using (var memStream = new MemoryStream(src))
                {
                    using (var crypto = new CryptoStream(memStream, decryptor, CryptoStreamMode.Read))
                    {
                        // Reads until the end, since one Read may return only part of the
                        // plaintext; the zero-filled rest is what DecryptAesBase64 trims.
                        int total = 0, read;
                        while ((read = crypto.Read(dst, total, dst.Length - total)) > 0) total += read;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 暗号化の為に使用する乱数文字列を返す処理
    /// </summary>
    public string CreatePassword(int count)
    {
        var builder = new StringBuilder(count);
        using (var rng = new RNGCryptoServiceProvider())
        {
            var buffer = new byte[4];
            // Runs exactly count times; the downward direction has no effect on the result.
            for (int i = count - 1; i >= 0; i--)
            {
                rng.GetBytes(buffer);
                // Four random bytes read as an unsigned 32-bit value, reduced modulo the set
                // length to an index from 0 to length−1. For a set of 64 characters, a value of
                // 130 gives index 2.
                int index = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)PasswordCharsLength);
                char ch = PasswordChars[index];
                builder.Append(ch);
            }
        }
        return builder.ToString();
    }
}
