/*
 * Defines pricing data contracts. PlanInfo carries checkout, currency and price settings plus
 * three plan lists, and Plans describes one plan with its months, prices and optional discounts.
 * DataMember sets no Name, so each property name is also its wire name, and renaming a property
 * changes the payload field it maps to.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TotalSecurityEngine.InAppSDK
{
    [DataContract]
    [Serializable()]
    public class PlanInfo
    {
        /// <summary>
        /// DataContractSerializer does not run constructors when it deserializes, so these empty
        /// lists exist only for instances built in code. A deserialized list whose member is absent
        /// stays null.
        /// </summary>
        public PlanInfo()
        {
            free_plan = new List<Plans>();
            ex_plan = new List<Plans>();
            plan = new List<Plans>();
        }

        [DataMember]
        public int action { get; set; }
        [DataMember]
        public int checkout { get; set; }
        /// <summary>
        /// Nullable members such as model, fpdprice and issplit read as null when absent from the
        /// payload, while plain ints such as action read as 0.
        /// </summary>
        [DataMember]
        public Nullable<int> model { get; set; }
        [DataMember]
        public string ccode { get; set; }
        [DataMember]
        public int gatewayid { get; set; }
        [DataMember]
        public string Symbol { get; set; }
        [DataMember]
        public string currency { get; set; }
        [DataMember]
        public Nullable<decimal> fpdprice { get; set; }
        [DataMember]
        public Nullable<bool> issplit { get; set; }
        [DataMember]
        public string PriceSeprator { get; set; }
        [DataMember]
        public string backupurl { get; set; }
        [DataMember]
        public List<Plans> free_plan { get; set; }
        [DataMember]
        public List<Plans> ex_plan { get; set; }
        [DataMember]
        public List<Plans> plan { get; set; }
    }

    [DataContract]
    [Serializable()]
    public class Plans
    {
        public Plans() { }

        [DataMember]
        public int planid { get; set; }
        [DataMember]
        public int pdplanid { get; set; }
        [DataMember]
        public string planname { get; set; }
        [DataMember]
        public string planskey { get; set; }
        [DataMember]
        public int month { get; set; }
        [DataMember]
        public Nullable<decimal> mprice { get; set; }
        /// <summary>
        /// tprice is the only non-nullable price in Plans, so a missing value reads as 0 rather
        /// than null.
        /// </summary>
        [DataMember]
        public decimal tprice { get; set; }
        [DataMember]
        public string url { get; set; }
        [DataMember]
        public Nullable<bool> Istrial { get; set; }
        [DataMember]
        public Nullable<decimal> Dis_25 { get; set; }
        [DataMember]
        public Nullable<decimal> Dis_50 { get; set; }
        [DataMember]
        public Nullable<decimal> Dis_75 { get; set; }
    }
}
