/*
 * A reply envelope: an error flag, a message, a code, an untyped Model payload, UpdateInfo and a
 * network-error flag.
 */
namespace WelnoLin.Models
{
    public class ResultModel
    {
        public bool IsError { get; set; }
        public string massage { get; set; }
        public string Code { get; set; }
        public object Model { get; set; }
        public UpdateInfo UpdateInfo { get; set; }
        public bool IsNetworkErorr { get; set; }
    }
}
