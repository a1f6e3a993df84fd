/*
 * Carries a created flag and a file path as one value.
 */
namespace talvirel.common
{
    public class boolRfaPath
    {
        public bool isCreated { get; set; }
        public string rfaPath { get; set; }
    }
}
