/*
 * Tags each request with a Guid, either new by default or supplied by the caller, so that a
 * response can be matched to its request.
 */
using System;

namespace Com.Zenvalor.Phoebe.NetLink
{
    /// <summary>
    /// 网络请求的基类，保存请求的 Guid 以便与应答对应
    /// </summary>
    public class BaseDataRequestToResponse
    {
        private Guid m_guid;

        public BaseDataRequestToResponse()
        {
            m_guid = Guid.NewGuid();
        }

        public BaseDataRequestToResponse(Guid guid)
        {
            m_guid = guid;
        }

        public Guid RequestGuid
        {
            get { return m_guid; }
        }
    }
}
