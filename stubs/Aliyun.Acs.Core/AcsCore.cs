// Stand-in for Alibaba Cloud's SDK core (Aliyun.Acs.Core), which no registry here serves and whose
// SMS service can't be reached. It holds only the members that frmLoginPC and frmLoginMobile call.
// GetCommonResponse sends nothing: it builds the request the SDK would send and reports it in Data.
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Aliyun.Acs.Core.Http;
using Aliyun.Acs.Core.Profile;

namespace Aliyun.Acs.Core
{
    public class CommonRequest
    {
        public MethodType Method { get; set; }
        public string Domain { get; set; }
        public string Version { get; set; }
        public string Action { get; set; }
        public Dictionary<string, string> QueryParameters { get; } = new Dictionary<string, string>();

        public void AddQueryParameters(string name, string value)
        {
            QueryParameters[name] = value;
        }
    }

    public class CommonResponse
    {
        public int HttpStatus { get; set; }
        public string Data { get; set; }
    }

    public class DefaultAcsClient
    {
        private readonly IClientProfile profile;

        public DefaultAcsClient(IClientProfile profile)
        {
            this.profile = profile;
        }

        /// <summary>
        /// Reports what the request would send (region, endpoint, action and its parameters) as
        /// JSON in Data, with status 200. Nothing leaves the machine.
        /// </summary>
        public CommonResponse GetCommonResponse(CommonRequest request)
        {
            Dictionary<string, object> sent = new Dictionary<string, object>();
            sent["RegionId"] = profile.RegionId;
            sent["Method"] = request.Method.ToString();
            sent["Domain"] = request.Domain;
            sent["Version"] = request.Version;
            sent["Action"] = request.Action;
            foreach (KeyValuePair<string, string> p in request.QueryParameters)
            {
                sent[p.Key] = p.Value;
            }
            return new CommonResponse { HttpStatus = 200, Data = new JavaScriptSerializer().Serialize(sent) };
        }
    }
}

namespace Aliyun.Acs.Core.Http
{
    public enum MethodType
    {
        GET,
        POST
    }
}

namespace Aliyun.Acs.Core.Profile
{
    public interface IClientProfile
    {
        string RegionId { get; }
    }

    public class DefaultProfile : IClientProfile
    {
        public string RegionId { get; private set; }

        public static DefaultProfile GetProfile(string regionId, string accessKeyId, string secret)
        {
            return new DefaultProfile { RegionId = regionId };
        }
    }
}

namespace Aliyun.Acs.Core.Exceptions
{
    public class ClientException : System.Exception
    {
    }

    public class ServerException : ClientException
    {
    }
}
