namespace GALMENIX
{
    /// <summary>
    /// An entry of CCWindow's lists: Name is shown (and is the value of the speed, pause and
    /// volume tags), Value is the value of the voice tag.
    /// </summary>
    public class ItemObject
    {
        internal ItemObject(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }
}
