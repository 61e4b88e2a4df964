/*
 * Declares a class deriving from the MD5 hash base class without adding members.
 */
using System.Security.Cryptography;

namespace DorreTor.module
{
    public class MD5CryptoServiceProvider : MD5
    {
    }
}
