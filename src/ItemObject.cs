namespace GALMENIX
{
    /// <summary>
    /// An entry of CCWindow's lists: Name is shown (and is the value of the speed, pause and
    /// volume tags), Vaule is the value of the voice tag.
    /// </summary>
    public class ItemObject
    {
        internal ItemObject(string name, string value)
        {
            Name = name;
            Vaule = value;
        }

        public string Name { get; set; }
        public string Vaule { get; set; }
    }
}
