/*
 * Device record whose fields are all plain strings, RegTime and LastChange included.
 */
namespace RalviDor
{
    public struct RegisteredDevice
    {
        public string RecordId;
        public string Id;
        public string Name;
        public string Type;
        public string Product;
        public string RegTime;
        public string LastChange;
    }
}
