using Microsoft.EntityFrameworkCore;
using Elvevo.Cloud.Entity.Models;
using Elvevo.Cloud.Data.DBSet.Masters;
using Elvevo.Cloud.Data.DBSet.Masters.Models;
using Elvevo.Cloud.Data.DBSet.Systems;
using Elvevo.Cloud.Data.DBSet.Systems.Models;
using Elvevo.Cloud.Data.DBSet.Shops;
using Elvevo.Cloud.Data.DBSet.Shops.Handlers;
using Elvevo.Cloud.Data.DBSet.Shops.Models;
using Elvevo.Cloud.Data.DBSet.SupplyChains;
using Elvevo.Cloud.Data.DBSet.SupplyChains.Models;
using Elvevo.Cloud.Data.DBSet.PublicBase;
using Elvevo.Cloud.Data.DBSet.SaleChains;
using Elvevo.Cloud.Data.DBSet.SaleChains.Models;
using Elvevo.Cloud.Data.DBSet.AbonChains;
using Elvevo.Cloud.Data.DBSet.AbonChains.Models;
using Elvevo.Cloud.Data.DBSet.PublicBase.Handlers;
using Elvevo.Cloud.Data.DBSet.Denas;
using Elvevo.Cloud.Data.DBSet.Denas.Handlers;
using Elvevo.Cloud.Data.DBSet.AbNomarChains;
using Elvevo.Cloud.Data.DBSet.AbNomarChains.Models;

namespace Elvevo.Cloud.Data.Context
{
    public class Elvevo_Cloud_BaseContext : DbContext
    {
        private static string connection_string = Elvevo.Cloud.Comm.Constant.configuration[Elvevo.Cloud.Comm.Constant.connection_string_sql_00];

        protected override void OnConfiguring(DbContextOptionsBuilder builder)
        {
            builder.UseSqlServer(connection_string);
        }

        #region DBSet
        /// <summary>
        /// 电商管理
        /// </summary>
        public DbSet<MC_Product> MC_Product { get; set; }
        public DbSet<MC_ProductImages> MC_ProductImages { get; set; }
        public DbSet<MC_ProductDetailImages> MC_ProductDetailImages { get; set; }
        public DbSet<MC_ProductInfo> MC_ProductInfo { get; set; }
        public DbSet<MC_ProductPara> MC_ProductPara { get; set; }
        public DbSet<MC_Cart> MC_Cart { get; set; }
        public DbSet<MC_CartPara> MC_CartPara { get; set; }
        public DbSet<MC_CartIncrease> MC_CartIncrease { get; set; }
        public DbSet<MC_Order> MC_Order { get; set; }
        public DbSet<MC_OrderPara> MC_OrderPara { get; set; }
        public DbSet<MC_OrderHis> MC_OrderHis { get; set; }
        public DbSet<MC_OrderDetail> MC_OrderDetail { get; set; }
        public DbSet<MC_OrderEx> MC_OrderEx { get; set; }
        public DbSet<MC_OrderMsg> MC_OrderMsg { get; set; }
        public DbSet<MC_OrderExpress> MC_OrderExpress { get; set; }
        public DbSet<MC_ProductSales> MC_ProductSales { get; set; }
        public DbSet<MC_ProductShipSpace> MC_ProductShipSpace { get; set; }
        public DbSet<MC_SendAddr> MC_SendAddr { get; set; }

        /// <summary>
        /// 供应链
        /// </summary>
        public DbSet<MC_SupplyLine> MC_SupplyLine { get; set; }
        public DbSet<MC_Incentive> MC_Incentive { get; set; }
        public DbSet<MC_Sample> MC_Sample { get; set; }
        public DbSet<MC_SampleImages> MC_SampleImages { get; set; }
        public DbSet<MC_IncentiveDetail> MC_IncentiveDetail { get; set; }

        /// <summary>
        /// 嗒嗒估
        /// </summary>
        public DbSet<MC_BusinessPurchase> MC_BusinessPurchase { get; set; }
        public DbSet<MC_BusinessPrice> MC_BusinessPrice { get; set; }
        public DbSet<MC_BusinessType> MC_BusinessType { get; set; }

        #region 客户
        public DbSet<MC_MallSeller> MC_MallSeller { get; set; }
        public DbSet<MC_TypeMall> MC_TypeMall { get; set; }
        public DbSet<MC_MallSellerCyDacb> MC_MallSellerCyDacb { get; set; }
        #endregion

        /// <summary>
        /// 公共
        /// </summary>
        public DbSet<MC_DataSource> MC_DataSource { get; set; }
        public DbSet<MC_PriceNotice> MC_PriceNotice { get; set; }

        /// <summary>
        /// 系统
        /// </summary>
        public DbSet<MC_User> MC_User { get; set; }
        public DbSet<MC_Erom> MC_Erom { get; set; }
        public DbSet<MC_Menu> MC_Menu { get; set; }
        public DbSet<MC_MenuRight> MC_MenuRight { get; set; }

        /// <summary>
        /// 保险
        /// </summary>
        public DbSet<MC_Product_MsKR> MC_Product_MsKR { get; set; }


        /// <summary>
        /// 考试
        /// </summary>
        public DbSet<MC_Exam> MC_Exam { get; set; }
        public DbSet<MC_Question> MC_Question { get; set; }
        public DbSet<MC_QuestionItem> MC_QuestionItem { get; set; }
        public DbSet<MC_ExamRecord> MC_ExamRecord { get; set; }
        public DbSet<MC_QuestionRecord> MC_QuestionRecord { get; set; }
        public DbSet<MC_ExamEmpower> MC_ExamEmpower { get; set; }

        /// <summary>
        /// 公共
        /// </summary>
        public DbSet<MC_TraceableChain> MC_TraceableChain { get; set; }
        #endregion

    }
}
