/*
 * Supplies the purchasable editions for a software name: the ProductInfo constructor fills
 * productlist according to which of three known names it receives. Each known name yields two
 * entries, a one-event edition first and a long-term edition second, with 价格 held as text. Any
 * other name yields a single entry with no 价格, which leaves it null.
 */
using System.Collections.Generic;

namespace QuizshowRegClass
{
    /// <summary>
    /// A plain data holder whose three properties are all strings, so 价格 must be parsed before it
    /// can be used as a number.
    /// </summary>
    public class product
    {
      public string 软件名称 { get; set; }
      public string 价格 { get; set; }
      public string 描述 { get; set; }

    }

    public class ProductInfo
    {
       public List<product> productlist;

       /// <summary>
       /// The switch compares 软件名称 exactly, so a name with extra spaces falls to the default case.
       /// </summary>
       public ProductInfo(string 软件名称)
       {
           productlist=new List<product>();
           switch (软件名称)
           { 

           //------------------知识竞赛系统
               case "顶伯知识竞赛系统":
                   //-------精简版
                   product productA = new product()
                   {
                       软件名称 = "顶伯知识竞赛系统精简版",
                       价格 = "300",
                       描述 = "精简版只能用于一场比赛(包括软件调试、系统设置、题目录入、彩排、正式比赛及赛后总结)，使用时间不能超过一个月，用户可以更换使用电脑，但要经过我司授权，而且原则上同时只能有一台电脑处于注册状态。"
                   };
                   // The one-event edition is always added first, so for the three known names
                   // productlist[0] is it and productlist[1] is the long-term edition.
                   productlist.Add(productA);
                   //------通用版
                   product productB = new product()
                   {
                       软件名称 = "顶伯知识竞赛系统通用版",
                       价格 = "1000",
                       描述 = "通用版软件可以长期使用，也可以更换使用电脑，但更换电脑时需要经过我司授权，而且同时只能有一台电脑处于注册状态。"
                   };
                   productlist.Add(productB);
                   break;

               //----------------评委系统
               case "顶伯评委评分系统":
                   //-------精简版
                   product productC = new product()
                   {
                       软件名称 = "顶伯评委评分系统精简版",
                       价格 = "200",
                       描述 = "精简版只能用于一场比赛(包括软件调试、系统设置、数据录入、彩排、正式比赛及赛后总结)，使用时间不能超过一个月，用户可以更换使用电脑，但要经过我司授权，而且原则上同时只能有一台电脑处于注册状态。"
                   };
                   productlist.Add(productC);
                   //------通用版
                   product productD= new product()
                   {
                       软件名称 = "顶伯评委评分系统通用版",
                       价格 = "680",
                       描述 = "通用版软件可以长期使用，也可以更换使用电脑，但更换电脑时需要经过我司授权，而且同时只能有一台电脑处于注册状态。"
                   };
                   productlist.Add(productD);
                   break;

               //-----------------抽奖抽签系统
               case "顶伯抽签抽奖系统":
                   //-------精简版
                   product productE = new product()
                   {
                       软件名称 = "顶伯抽签抽奖系统精简版",
                       价格 = "100",
                       描述 = "精简版只能用于一场比赛(包括软件调试、系统设置、数据录入、彩排、正式比赛及赛后总结)，使用时间不能超过一个月，用户可以更换使用电脑，但要经过我司授权，而且原则上同时只能有一台电脑处于注册状态。"
                   };
                   productlist.Add(productE);
                   //------通用版
                   product productF = new product()
                   {
                       软件名称 = "顶伯抽签抽奖系统通用版",
                       价格 = "360",
                       描述 = "通用版软件可以长期使用，也可以更换使用电脑，但更换电脑时需要经过我司授权，而且同时只能有一台电脑处于注册状态。"
                   };
                   productlist.Add(productF);
                   break;
               // Unknown names, including null, land here; the single entry carries only 软件名称 and
               // 描述.
               default:
                   product productL = new product()
                   {
                       软件名称 = "顶伯软件",
                       描述 = "上海顶伯软件科技有限公司是一家集软件开发、软件实施、多媒体技术为一体的高新技术企业。"
                   };
                   productlist.Add(productL);
                   break;
           }
           
       }
    }
}
