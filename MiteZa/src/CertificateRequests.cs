/*
 * Generates a 4096-bit RSA key and builds a CertificateRequest over it that uses SHA-256 with
 * PKCS#1 padding.
 */
using MiteZa.objects;
using LogicNP.CryptoLicensing;
using Microsoft.Win32;
using OpenTK.Graphics.OpenGL;
using SkiaSharp;
using System.ComponentModel.Design;
using System.IO;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using System.Text.Json;
using System.Windows.Forms;
using static System.Net.Mime.MediaTypeNames;
using CheckBox = System.Windows.Forms.CheckBox;
using Control = System.Windows.Forms.Control;
using File = System.IO.File;


internal sealed class CertificateRequests
{
    public static void CreateRsaCertificateRequest()
    {
        using (var ecdsa = System.Security.Cryptography.RSA.Create(4096))
        {
            // The subject name comes from the string pool, and the request holds the key, hash and
            // padding it would sign with.
            var req = new CertificateRequest(StringPool.GetString(313769560), ecdsa, System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1);
        }//end using
    }
}
