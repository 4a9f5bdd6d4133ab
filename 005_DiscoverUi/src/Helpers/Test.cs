/*
 * Holds one test step: a description, an optional parameter, a status and result text. A new Test
 * starts with Tested false, an empty Result and, by default, UNTESTED.
 */
namespace Discover.Ui.Helpers
{
    public class Test
    {
        public bool Tested { get; set; }

        public string Description { get; set; }

        public object TestParameter { get; set; }

        public TestStatus Status { get; set; }

        public string Result { get; set; }

        public Test(string desc, object parameter = null, TestStatus status = TestStatus.UNTESTED)
        {
            Description = desc;
            TestParameter = parameter;
            Tested = false;
            Status = status;
            Result = string.Empty;
        }
    }
}
