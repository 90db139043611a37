/// <summary>
/// Checks whether three leading bytes match one of six fixed signatures; the 0x42 case tests only
/// the first two bytes, ignoring b3.
/// </summary>
public static class ImageFormatDetector
{
    public static bool IsImageSignature(byte b1, byte b2, byte b3)
    {
        switch (b1)
        {
            case 0x42 when b2 == 0x4D:
            case 0x89 when b2 == 0x50 && b3 == 0x4E:
            case 0xFF when b2 == 0xD8 && b3 == 0xFF:
            case 0x47 when b2 == 0x49 && b3 == 0x46:
            case 0x49 when b2 == 0x49 && b3 == 0x2a:
            case 0x4D when b2 == 0x4D && b3 == 0x00:
                return true;
        }

        return false;
    }
}
