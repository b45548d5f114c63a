using System.Linq;
using Xunit;
using Xunit.Abstractions;

namespace ConfigurerProjects.Tests
{
    public class ProjectTests
    {
        private readonly ITestOutputHelper _output;
        public ProjectTests(ITestOutputHelper output) { _output = output; }

        [Fact]
        public void Probe()
        {
            var c = new Configurer();
            _output.WriteLine(string.Join(",", c.Model.Communications.Select(x => x.Title)));
        }
    }
}
