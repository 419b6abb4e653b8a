using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Microsoft.DVP.DCVT
{
    /// <summary>
    /// A requirement that test cases are checked against
    /// </summary>
    public class Requirement
    {
        internal readonly string Name;
        private readonly string Description;

        public Requirement(string Name, string Description)
        {
            this.Name = Name;
            this.Description = Description;
        }

        /// <summary>
        /// Writes the requirement as a Requirement element
        /// </summary>
        internal void WriteTo(XmlElement xParent)
        {
            XmlElement xRequirement = Utilities.CreateXmlElement(xParent, "Requirement");
            xRequirement.SetAttribute("Name", Name);
            xRequirement.SetAttribute("Description", Description);
        }
    }

    /// <summary>
    /// A test, made of test cases
    /// </summary>
    public class Test
    {
        private readonly string Name;
        private readonly string Description;
        private readonly List<Testcase> Testcases = new List<Testcase>();

        public Test(string Name, string Description)
        {
            this.Name = Name;
            this.Description = Description;
        }

        /// <summary>
        /// Adds a test case to the test
        /// </summary>
        /// <param name="NewTestcase">Test case</param>
        /// <returns>The test case that was added</returns>
        public Testcase AddTestCase(Testcase NewTestcase)
        {
            Testcases.Add(NewTestcase);
            return NewTestcase;
        }

        /// <summary>
        /// Writes the test as a Test element holding its test cases
        /// </summary>
        internal void WriteTo(XmlElement xParent)
        {
            XmlElement xTest = Utilities.CreateXmlElement(xParent, "Test");
            xTest.SetAttribute("Name", Name);
            xTest.SetAttribute("Description", Description);

            foreach (Testcase LoggedTestcase in Testcases)
            {
                LoggedTestcase.WriteTo(xTest);
            }
        }
    }

    /// <summary>
    /// A test case: the messages, passes, failures and warnings of one check, in the order they were added
    /// </summary>
    public class Testcase
    {
        private readonly Requirement TestedRequirement;
        private readonly string Name;
        private readonly string Description;
        private readonly List<Message> Entries = new List<Message>();

        /// <summary>
        /// Creates a test case
        /// </summary>
        /// <param name="TestedRequirement">Requirement that the test case checks, or null</param>
        /// <param name="Name">Test case name</param>
        /// <param name="Description">Test case description</param>
        public Testcase(Requirement TestedRequirement, string Name, string Description)
        {
            this.TestedRequirement = TestedRequirement;
            this.Name = Name;
            this.Description = Description;
        }

        /// <summary>
        /// Adds a pass to the test case
        /// </summary>
        public void AddPass(Pass Entry)
        {
            Entries.Add(Entry);
        }

        /// <summary>
        /// Adds a failure to the test case
        /// </summary>
        public void AddFailure(Failure Entry)
        {
            Entries.Add(Entry);
        }

        /// <summary>
        /// Adds a warning to the test case
        /// </summary>
        public void AddWarning(Warning Entry)
        {
            Entries.Add(Entry);
        }

        /// <summary>
        /// Adds a message to the test case
        /// </summary>
        public void AddMessage(Message Entry)
        {
            Entries.Add(Entry);
        }

        /// <summary>
        /// Writes the test case as a Testcase element, naming its requirement where it has one, and holding its entries
        /// </summary>
        internal void WriteTo(XmlElement xParent)
        {
            XmlElement xTestcase = Utilities.CreateXmlElement(xParent, "Testcase");
            xTestcase.SetAttribute("Name", Name);
            xTestcase.SetAttribute("Description", Description);

            if (TestedRequirement != null)
            {
                xTestcase.SetAttribute("Requirement", TestedRequirement.Name);
            }

            foreach (Message Entry in Entries)
            {
                Entry.WriteTo(xTestcase);
            }
        }
    }

    /// <summary>
    /// A log entry: a composite format text and the parameters that fill it
    /// </summary>
    public class Message
    {
        private readonly string Format;
        private readonly MessageParameter[] Parameters;

        public Message(string Format, params MessageParameter[] Parameters)
        {
            this.Format = Format;
            this.Parameters = Parameters;
        }

        /// <summary>
        /// Writes the entry as an element named for its kind, holding its formatted text and its parameters
        /// </summary>
        internal void WriteTo(XmlElement xParent)
        {
            XmlElement xEntry = Utilities.CreateXmlElement(xParent, GetType().Name);
            Utilities.WriteLeafXmlNodeValue(xEntry, "Text", string.Format(Utilities.GetFormatProvider(), Format, Parameters.Select(x => x.Value).ToArray()));

            foreach (MessageParameter Parameter in Parameters)
            {
                Utilities.WriteXmlDictionaryEntry(xEntry, Parameter.Name, System.Convert.ToString(Parameter.Value, Utilities.GetFormatProvider()));
            }
        }
    }

    /// <summary>
    /// A log entry that passes its test case
    /// </summary>
    public class Pass : Message
    {
        public Pass(string Format, params MessageParameter[] Parameters) : base(Format, Parameters)
        {
        }
    }

    /// <summary>
    /// A log entry that fails its test case
    /// </summary>
    public class Failure : Message
    {
        public Failure(string Format, params MessageParameter[] Parameters) : base(Format, Parameters)
        {
        }
    }

    /// <summary>
    /// A log entry that neither passes nor fails its test case, but should be investigated
    /// </summary>
    public class Warning : Message
    {
        public Warning(string Format, params MessageParameter[] Parameters) : base(Format, Parameters)
        {
        }
    }

    /// <summary>
    /// A named value that fills a message's format text
    /// </summary>
    public class MessageParameter
    {
        internal readonly string Name;
        internal readonly object Value;

        public MessageParameter(string Name, object Value)
        {
            this.Name = Name;
            this.Value = Value;
        }
    }
}
