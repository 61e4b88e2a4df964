/*
 * Carries a sync check result: a login flag, a description, and a list of key and url pairs.
 */
using System.Collections.Generic;
using DorreTor.module;

namespace DorreTor.api
{
    public class ApiSync:Api
    {
        /// <summary>
        /// 是否登录
        /// </summary>
        public bool sync { get; set; }
        
        /// <summary>
        /// 描述
        /// </summary>
        public string info { get; set; }

        public List<Data> data { get; set; }
        /// <summary>
        /// Each entry pairs a key with an address; nothing here requires keys to be unique.
        /// </summary>
        public class Data
        {
            public string key { get; set; }
            public string url { get; set; }
        }
    }
}
