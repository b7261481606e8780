// Stands in for the proxy of the maker's licence web service (CyleLio.plikoser.Service).
// The licence server is not here: every check answers "invalid".
namespace CyleLio.plikoser
{
    public class Service
    {
        public string chkupg(string licenseId, string machineCode) { return "invalid"; }

        public string chktri(string licenseId, string machineCode) { return "invalid"; }

        public string chklic(string licenseCode, string machineCode) { return "invalid"; }
    }
}
