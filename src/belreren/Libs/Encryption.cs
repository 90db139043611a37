/*
 * Produces random tokens from a caller-supplied alphabet and hex digests of UTF-8 text. Public
 * hash methods skip empty input and call a private MD5, SHA-1 or SHA-256 helper that returns null
 * on any exception. They then return the hex string or a prefix of it, or else a resolved fallback
 * string. All digests are encoded by ToHexString, whose letter base picks upper or lower case, and
 * random tokens draw every index from one shared generator.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using libmpv.Extensions;
public sealed class HashTokens{
private static readonly RandomNumberGenerator random=RandomNumberGenerator.Create();
public static string GenerateRandom(int length,string alphabet){
char[]chars=new char[length];for(int i=0;i<chars.Length;i++){chars[i]=alphabet[NextIndex(alphabet.Length)];}return new string(chars);
}
private static int NextIndex(int max){
// Values at or above the largest multiple of max are rejected so the modulo is unbiased; for max
// 10 the limit is 4294967290, giving each index equally many accepted values.
if(max<=0)return 0;byte[]buffer=new byte[4];uint limit=uint.MaxValue-uint.MaxValue%(uint)max;uint value;do{random.GetBytes(buffer);value=BitConverter.ToUInt32(buffer,0);}while(value>=limit);return(int)(value%(uint)max);
}
public static string Md5Prefix(string text){
// Uppercase MD5 hex is 32 characters, cut here to its first 13.
if(!text.IsNullOrEmpty()){string hash=HashMd5(text,'A');if(hash!=null){return hash.UnsafeSubstring(0,13);}}return StringResolver.Resolve(-370821775);
}
public static string Sha1Prefix(string text){
// Lowercase SHA-1 hex is 40 characters, cut here to its first 32.
if(!text.IsNullOrEmpty()){string hash=HashSha1(text,'a');if(hash!=null){return hash.UnsafeSubstring(0,32);}}return StringResolver.Resolve(-370821755);
}
public static string Sha256Upper(string text){
if(!text.IsNullOrEmpty()){string hash=HashSha256(text,'A');if(hash!=null){return hash;}}return StringResolver.Resolve(-370821700);
}
public static string Sha256Hex(string text){
if(!text.IsNullOrEmpty()){string hash=HashSha256(text,'A');if(hash!=null){return hash;}}return StringResolver.Resolve(-370821645);
}
public static string Sha256Concat(string first,string second){
// The two inputs are joined without a separator before hashing, so different splits of the same
// text give the same hash.
if(!first.IsNullOrEmpty()&&!second.IsNullOrEmpty()){string hash=HashSha256(first+second,'A');if(hash!=null){return hash;}}return StringResolver.Resolve(-370822070);
}
public static string Sha256ConcatPrefix(string first,string second){
// The 64-character SHA-256 hex is cut to its first 40.
if(!first.IsNullOrEmpty()&&!second.IsNullOrEmpty()){string hash=HashSha256(first+second,'A');if(hash!=null){return hash.UnsafeSubstring(0,40);}}return StringResolver.Resolve(-370822015);
}
private static string HashMd5(string text,char letterBase){
try{byte[]hash;using(MD5 md5=MD5.Create()){hash=md5.ComputeHash(Encoding.UTF8.GetBytes(text));}return ToHexString(hash,0,hash.Length,letterBase);}catch{return null;}
}
private static string HashSha1(string text,char letterBase){
try{byte[]hash;using(SHA1 sha1=SHA1.Create()){hash=sha1.ComputeHash(Encoding.UTF8.GetBytes(text));}return ToHexString(hash,0,hash.Length,letterBase);}catch{return null;}
}
private static string HashSha256(string text,char letterBase){
try{byte[]hash;using(SHA256 sha256=SHA256.Create()){hash=sha256.ComputeHash(Encoding.UTF8.GetBytes(text));}return ToHexString(hash,0,hash.Length,letterBase);}catch{return null;}
}
public static string ToHexString(byte[]bytes,int offset,int count,char letterBase){
int length=count*2;char[]chars=new char[length];int index=offset;for(int i=0;i<length;i+=2){byte value=bytes[index++];chars[i]=ToHexDigit(value/16,letterBase);chars[i+1]=ToHexDigit(value%16,letterBase);}return new string(chars,0,chars.Length);
}
private static char ToHexDigit(int value,char letterBase){
// 48 is the code of '0'; byte 0xAF with base 'A' yields 10 as 'A' and 15 as 'F'.
if(value<10){return(char)(value+48);}else return (char)(value-10+letterBase);
}
}
