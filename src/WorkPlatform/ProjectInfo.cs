/*
 * Defines the project record that the tool saves to disk and exports as XML. ProjectBaseInfo holds
 * the shared fields, and ProjectInfo adds dates, adjustment details and the description. Every
 * field, amounts included, is a plain string attribute, so nothing here checks numbers or dates.
 * FormExport reads a ProjectInfo back from each project file, moves its adjustment fields into a
 * separate record and reformats decldate before writing the package.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace WorkPlatform
{
    /// <summary>
    /// 项目基本信息类，一些基础属性
    /// </summary>
    [Serializable]
    public class ProjectBaseInfo
    {
        /// <summary>
        /// 项目年度
        /// </summary>
        [XmlAttribute]
        public string projyear { get; set; }

        /// <summary>
        /// 行业主键 
        /// </summary>
        [XmlAttribute]
        public string pk_industry { get; set; }

        /// <summary>
        /// 行业代码
        /// </summary>
        [XmlAttribute]
        public string indycode { get; set; }

        /// <summary>
        /// 单位预算编码
        /// </summary>
        [XmlAttribute]
        public string budtcode { get; set; }

        /// <summary>
        /// 行业名称
        /// </summary>
        [XmlAttribute]
        public string indyname { get; set; }

        /// <summary>
        /// 行业简称
        /// </summary>
        [XmlAttribute]
        public string indyalias { get; set; }

        /// <summary>
        /// 项目编码
        /// </summary>
        [XmlAttribute]
        public string projcode { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        [XmlAttribute]
        public string projname { get; set; }

        /// <summary>
        /// 项目来源
        /// </summary>
        [XmlAttribute]
        public string prosrc { get; set; }

        /// <summary>
        /// 预算类型
        /// </summary>
        [XmlAttribute]
        public string amttype { get; set; }

        /// <summary>
        /// 预算分类
        /// </summary>
        [XmlAttribute]
        public string amtclass { get; set; }

        /// <summary>
        /// 投入方式
        /// </summary>
        [XmlAttribute]
        public string injtmode { get; set; }

        /// <summary>
        /// 项目总金额
        /// </summary>
        [XmlAttribute]
        public string projtotamt { get; set; }

        /// <summary>
        /// 预算总金额
        /// </summary>
        [XmlAttribute]
        public string budttotamt { get; set; }

        /// <summary>
        /// 区县总金额
        /// </summary>
        [XmlAttribute]
        public string fithaftotamt { get; set; }

        /// <summary>
        /// 当年累计拨付资金
        /// </summary>
        [XmlAttribute]
        public string budtacceamt { get; set; }

        /// <summary>
        /// Like every amount in this class, it is a string attribute, so the XML keeps the text
        /// exactly as stored. XmlSerializer leaves a null value out of the element entirely.
        /// </summary>
        [XmlAttribute]
        public string tyeararraamt { get; set; }

        /// <summary>
        /// Serialized the same way as tyeararraamt: a string attribute that is dropped from the
        /// element when it is null.
        /// </summary>
        [XmlAttribute]
        public string tyearbudtamt { get; set; }

        /// <summary>
        /// 起始年份
        /// </summary>
        [XmlAttribute]
        public string projectcycle { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [XmlAttribute]
        public string def1 { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [XmlAttribute]
        public string def2 { get; set; }

        /// <summary>
        /// 经办人
        /// </summary>
        [XmlAttribute]
        public string projadmin { get; set; }

        /// <summary>
        /// 联系方式
        /// </summary>
        [XmlAttribute]
        public string contact { get; set; }

    }

    /// <summary>
    /// Full record for one project. projdesc is marked XmlText, so it becomes the element's inner
    /// text while every other field is an attribute. During export, adjusttype, adjustdate and
    /// appropin are copied out and set to null, so they no longer appear on the exported
    /// ProjectInfo element. decldate is rewritten there as yyyy-MM-dd.
    /// </summary>
    [Serializable]
    public class ProjectInfo : ProjectBaseInfo
    {
        /// <summary>
        /// 项目起始年月
        /// </summary>
        [XmlAttribute]
        public string startyear { get; set; }

        /// <summary>
        /// 项目结束年月
        /// </summary>
        [XmlAttribute]
        public string endyear { get; set; }

        /// <summary>
        /// 项目描述
        /// </summary>
        [XmlText]
        public string projdesc { get; set; }

        /// <summary>
        /// 申报日期
        /// </summary>
        [XmlAttribute]
        public string decldate { get; set; }


        /// <summary>
        /// 调整方式
        /// </summary>
        [XmlAttribute]
        public string adjusttype { get; set; }

        /// <summary>
        /// 调整时间
        /// </summary>
        [XmlAttribute]
        public string adjustdate { get; set; }

        /// <summary>
        /// 拨付依据
        /// </summary>
        [XmlAttribute]
        public string appropin { get; set; }
    }
}
