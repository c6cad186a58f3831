/*
 * Holds a named string option with an on/off flag; the constructor sets all three, and each can be
 * changed later through its property.
 */
namespace MisaLin
{
    public class Option
    {
        string name_;
        string value_opt_;
        bool enabled_;
        public Option(string name, string value, bool enabled)
        {
            name_ = name;
            value_opt_ = value;
            enabled_ = enabled;
        }
        public string name { get { return name_; } set { name_ = value; } }
        public string value_opt { get { return value_opt_; } set { value_opt_ = value; } }
        public bool enabled { get { return enabled_; } set { enabled_ = value; } }
    }
}
