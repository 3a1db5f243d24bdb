/*
 * Builds the Entity Framework Core model that maps the platform's entity classes onto SQL Server
 * tables. Each DbSet exposes one table for queries and saves, and OnModelCreating sets table
 * names, primary keys, two server-side default values and the one-to-many links between entities.
 * EF Core runs OnModelCreating once per context type and caches the result, so every context
 * instance shares the same mapping. The links form a definition side (workflows whose steps
 * reference web service methods, database commands or shopping pages), an execution side (run logs
 * whose rows point back at those definitions), and separate commerce, messaging, survey, discount
 * and role clusters.
 */
using Microsoft.EntityFrameworkCore;

namespace TORSATRA.Data
{
    /// <summary>
    /// Derives from plain DbContext, not an Identity context, so the role tables are mapped below
    /// like any other entity. An instance tracks every entity it loads or adds until it is
    /// disposed, and changes reach the database only through SaveChanges.
    /// </summary>
    public class TORSATRADbContext : DbContext
    {
        /// <summary>
        /// The typed options carry the provider and connection settings chosen where the context is
        /// registered. The generic parameter lets a dependency-injection container give this
        /// context its own options even when other context types are registered. Nothing else is
        /// set up here, so all mapping lives in OnModelCreating.
        /// </summary>
        public TORSATRADbContext(DbContextOptions<TORSATRADbContext> options) : base(options)
        {

        }

        /// <summary>
        /// Table names for these sets come from the ToTable calls below, so renaming a property
        /// changes only the C# access path, not the schema. Transaction is the one set with no
        /// ToTable call.
        /// </summary>
        public DbSet<WorkflowErrorData> WorkflowErrorDatas { get; set; }

        public DbSet<ParamType> ParamTypes { get; set; }
        public DbSet<WebService> WebServices { get; set; }
        public DbSet<WebServiceType> WebServiceTypes { get; set; }
        public DbSet<WebServiceMethod> WebServiceMethods { get; set; }
        public DbSet<WebServiceMethodType> WebServiceMethodTypes { get; set; }
        public DbSet<WebServiceParam> WebServiceParams { get; set; }
        public DbSet<WebServiceRunLog> WebServiceRunLogs { get; set; }
        public DbSet<WebServiceRunLogDetails> WebServiceRunLogDetails { get; set; }
        public DbSet<WorkFlow> WorkFlows { get; set; }
        public DbSet<MobileSessionData> MobileSessionDatas { get; set; }
        /// <summary>
        /// Set names such as WorkFlowDetailses are only C# identifiers. The table behind this set
        /// is tblWorkFlowDetails, fixed by its ToTable call.
        /// </summary>
        public DbSet<WorkFlowDetails> WorkFlowDetailses { get; set; }
        public DbSet<WorkFlowDetailsCondition> WorkFlowDetailsConditions { get; set; }
        public DbSet<WorkFlowOprarteType> WorkFlowOprarteTypes { get; set; }
        public DbSet<WorkFlowType> WorkFlowTypes { get; set; }
        public DbSet<DatabaseObject> DatabaseObjects { get; set; }
        public DbSet<Command> Commands { get; set; }
        public DbSet<CommandParameter> CommandParameters { get; set; }
        public DbSet<CommandParameterType> CommandParameterTypes { get; set; }
        public DbSet<CommandType> CommandTypes { get; set; }
        public DbSet<WorkFlowRunLog> WorkFlowRunLogs { get; set; }
        public DbSet<WorkFlowRunLogDetails> WorkFlowRunLogDetailses { get; set; }
        public DbSet<DatabaseRunLog> DatabaseRunLogs { get; set; }
        public DbSet<DatabaseRunLogDetails> DatabaseRunLogDetailses { get; set; }
        public DbSet<WorkFlowInOutRelation> WorkFlowInOutRelations { get; set; }
        public DbSet<WorkFlowDetailsDefaultParameter> WorkFlowDetailsDefaultParameters { get; set; }
        public DbSet<WorkFlowDetailsRunCondition> WorkFlowDetailsRunConditions { get; set; }
        public DbSet<ShoppingPageRunLog> ShoppingPageRunLogs { get; set; }
        public DbSet<ShoppingPageRunLogDetails> ShoppingPageRunLogDetailses { get; set; }
        public DbSet<ShoppingPageType> ShoppingPageTypes { get; set; }
        public DbSet<ShoppingPage> ShoppingPage { get; set; }
        /// <summary>
        /// No ToTable or HasKey call configures Transaction, so EF Core names its table after this
        /// property (Transaction) and must find its key by convention or attribute. Renaming this
        /// property would change the table EF Core expects.
        /// </summary>
        public DbSet<Transaction> Transaction { get; set; }
        public DbSet<MLMPlan> MLMPlans { get; set; }
        public DbSet<Company> Companies { get; set; }
        public DbSet<TransactionBankAndTerminal> TransactionBankAndTerminals { get; set; }
        public DbSet<TransactionProductType> TransactionProductTypes { get; set; }
        public DbSet<TransactionType> TransactionTypes { get; set; }
        public DbSet<AcademyAparat> AcademyAparats { get; set; }
        public DbSet<AcademyDoc> AcademyDocs { get; set; }
        public DbSet<AcademyExam> AcademyExams { get; set; }
        public DbSet<News> Newses { get; set; }
        public DbSet<IncomeGeneration> IncomeGenerations { get; set; }
        public DbSet<MakeIncomePlan> MakeIncomePlans { get; set; }
        public DbSet<Advertising> Advertisings { get; set; }
        public DbSet<PartnerCompanies> PartnerCompanies { get; set; }
        public DbSet<Voucher> Vouchers { get; set; }
        public DbSet<VoucherStatus> VoucherStatuses { get; set; }
        public DbSet<VoucherType> VoucherTypes { get; set; }
        /// <summary>
        /// These sets map onto the tables named AspNetRoles and AspNetRoleClaims, the default
        /// ASP.NET Core Identity names. If Identity uses the same database, rows read or written
        /// here share those tables with it.
        /// </summary>
        public DbSet<AspNetRole> AspNetRoles { get; set; }
        public DbSet<PageAndRole> PageAndRoles { get; set; }
        public DbSet<AspNetRoleClaim> AspNetRoleClaims { get; set; }
        public DbSet<Message> Messages { get; set; }
        public DbSet<SKUData> SKUDatas { get; set; }
        public DbSet<TemplateMessage> TemplateMessages { get; set; }
        public DbSet<MessageDetails> MessageDetailses { get; set; }
        public DbSet<SiteMap> SiteMaps { get; set; }
        public DbSet<SiteSettings> SiteSettings { get; set; }
        public DbSet<RoutConfig> RoutConfigs { get; set; }
        public DbSet<RoleThreshold> RoleThreshold { get; set; }
        public DbSet<Survey> Survey { get; set; }
        public DbSet<SurveyQuastion> SurveyQuastion { get; set; }
        public DbSet<WalletRequestCredit> WalletRequestCredits { get; set; }
        public DbSet<SocialMedia> SocialMedia { get; set; }
        public DbSet<SiteSettings_History> SiteSettings_Historys { get; set; }
        public DbSet<B2BDiscountPlan> B2BDiscountPlans { get; set; }
        public DbSet<DiscountPlan> DiscountPlans { get; set; }
        public DbSet<DiscountPlanUser> DiscountPlanUsers { get; set; }
        public DbSet<UnregisterCustomer> UnregisterCustomers { get; set; }
        public DbSet<UnregisterCustomerAssign> UnregisterCustomerAssigns { get; set; }
        public DbSet<MLMSubscribePackage> MLMSubscribePackages { get; set; }

        /// <summary>
        /// Calls are grouped into default values, table names, keys and relations. Their order
        /// inside this method does not matter, because each fluent call only adds configuration to
        /// the builder of the entity it names.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            #region Default Values

            // getdate() is evaluated by SQL Server at insert time, so DateAdded carries the
            // database server's local clock, not the application's. EF Core leaves the column out
            // of the INSERT while the property still holds its CLR default (DateTime.MinValue for
            // a DateTime) and reads the generated value back. Any other value set in code is
            // written as given.
            modelBuilder.Entity<MobileSessionData>().Property(r => r.DateAdded).HasDefaultValueSql("getdate()");
            // Same rule for error rows: a WorkflowErrorData saved without setting DateAdded is
            // stamped by the database. This keeps timestamps on one clock even when several
            // application servers write errors.
            modelBuilder.Entity<WorkflowErrorData>().Property(r => r.DateAdded).HasDefaultValueSql("getdate()");
            #endregion
            // Every table here gets the tbl prefix except the two role tables. WorkflowErrorData
            // has no HasKey call below, so its key must come from convention (a property named Id
            // or WorkflowErrorDataId) or an attribute; otherwise building the model throws.
            modelBuilder.Entity<WorkflowErrorData>().ToTable("tblWorkflowErrorData");
            modelBuilder.Entity<MobileSessionData>().ToTable("tblMobileSessionData");
            modelBuilder.Entity<UnregisterCustomer>().ToTable("tblUnregisterCustomer");
            modelBuilder.Entity<UnregisterCustomerAssign>().ToTable("tblUnregisterCustomerAssign");
            modelBuilder.Entity<DiscountPlan>().ToTable("tblDiscountPlan");
            modelBuilder.Entity<DiscountPlanUser>().ToTable("tblDiscountPlanUser");
            modelBuilder.Entity<B2BDiscountPlan>().ToTable("tblB2BDiscountPlan");
            modelBuilder.Entity<PageAndRole>().ToTable("tblPageAndRole");
            modelBuilder.Entity<ParamType>().ToTable("tblParamType");
            modelBuilder.Entity<WebService>().ToTable("tblWebService");
            modelBuilder.Entity<WebServiceParam>().ToTable("tblWebServiceParam");
            modelBuilder.Entity<WebServiceMethod>().ToTable("tblWebServiceMethod");
            modelBuilder.Entity<WebServiceMethodType>().ToTable("tblWebServiceMethodType");
            modelBuilder.Entity<WebServiceRunLog>().ToTable("tblWebServiceRunLog");
            // WebServiceType also has no HasKey call, so its primary key likewise depends on
            // convention or an attribute on the class.
            modelBuilder.Entity<WebServiceType>().ToTable("tblWebServiceType");
            modelBuilder.Entity<WebServiceRunLogDetails>().ToTable("tblWebServiceRunLogDetails");
            modelBuilder.Entity<WorkFlow>().ToTable("tblWorkFlow");
            modelBuilder.Entity<WorkFlowDetails>().ToTable("tblWorkFlowDetails");
            modelBuilder.Entity<WorkFlowDetailsCondition>().ToTable("tblWorkFlowDetailsCondition");
            modelBuilder.Entity<WorkFlowOprarteType>().ToTable("tblWorkFlowOprarteType");
            modelBuilder.Entity<WorkFlowType>().ToTable("tblWorkFlowType");
            modelBuilder.Entity<DatabaseObject>().ToTable("tblDatabaseObject");
            modelBuilder.Entity<Command>().ToTable("tblCommand");
            modelBuilder.Entity<CommandParameter>().ToTable("tblCommandParameter");
            modelBuilder.Entity<CommandParameterType>().ToTable("tblCommandParameterType");
            modelBuilder.Entity<CommandType>().ToTable("tblCommandType");
            modelBuilder.Entity<WorkFlowRunLog>().ToTable("tblWorkFlowRunLog");
            modelBuilder.Entity<WorkFlowRunLogDetails>().ToTable("tblWorkFlowRunLogDetails");
            modelBuilder.Entity<DatabaseRunLog>().ToTable("tblDatabaseRunLog");
            modelBuilder.Entity<DatabaseRunLogDetails>().ToTable("tblDatabaseRunLogDetails");
            modelBuilder.Entity<WorkFlowInOutRelation>().ToTable("tblWorkFlowInOutRelation");
            modelBuilder.Entity<WorkFlowDetailsDefaultParameter>().ToTable("tblWorkFlowDetailsDefaultParameter");
            modelBuilder.Entity<WorkFlowDetailsRunCondition>().ToTable("tblWorkFlowDetailsRunCondition");
            modelBuilder.Entity<ShoppingPageRunLog>().ToTable("tblShoppingPageRunLog");
            modelBuilder.Entity<ShoppingPageRunLogDetails>().ToTable("tblShoppingPageRunLogDetails");
            modelBuilder.Entity<ShoppingPage>().ToTable("tblShoppingPage");
            modelBuilder.Entity<ShoppingPageType>().ToTable("tblShoppingPageType");
            modelBuilder.Entity<MLMPlan>().ToTable("tblMLMPlan");
            modelBuilder.Entity<Company>().ToTable("tblCompany");
            modelBuilder.Entity<TransactionProductType>().ToTable("tblTransactionProductType");
            modelBuilder.Entity<TransactionBankAndTerminal>().ToTable("tblTransactionBankAndTerminal");
            modelBuilder.Entity<TransactionType>().ToTable("tblTransactionType");
            modelBuilder.Entity<AcademyAparat>().ToTable("tblAcademyAparat");
            modelBuilder.Entity<AcademyDoc>().ToTable("tblAcademyDoc");
            modelBuilder.Entity<AcademyExam>().ToTable("tblAcademyExam");
            modelBuilder.Entity<IncomeGeneration>().ToTable("tblIncomeGeneration");
            modelBuilder.Entity<MakeIncomePlan>().ToTable("tblMakeIncomePlan");
            modelBuilder.Entity<News>().ToTable("tblNews");
            modelBuilder.Entity<Advertising>().ToTable("tblAdvertising");
            modelBuilder.Entity<PartnerCompanies>().ToTable("tblPartnerCompanies");
            modelBuilder.Entity<Voucher>().ToTable("tblVoucher");
            modelBuilder.Entity<VoucherStatus>().ToTable("tblVoucherStatus");
            modelBuilder.Entity<VoucherType>().ToTable("tblVoucherType");
            // These two names keep the ASP.NET Core Identity defaults instead of the tbl prefix,
            // so they address the role tables Identity creates.
            modelBuilder.Entity<AspNetRole>().ToTable("AspNetRoles");
            modelBuilder.Entity<AspNetRoleClaim>().ToTable("AspNetRoleClaims");
            modelBuilder.Entity<Message>().ToTable("tblMessage");
            // MessageUser has no DbSet property, yet calling Entity<MessageUser>() adds it to the
            // model. Its rows are reached through Message.MessageUsers or through
            // Set<MessageUser>().
            modelBuilder.Entity<MessageUser>().ToTable("tblMessageUser");
            // The table name tblSKU does not follow the class name SKUData, so this call is what
            // points the entity at that table.
            modelBuilder.Entity<SKUData>().ToTable("tblSKU");
            modelBuilder.Entity<TemplateMessage>().ToTable("tblTemplateMessage");
            modelBuilder.Entity<MessageDetails>().ToTable("tblMessageDetails");
            modelBuilder.Entity<SiteMap>().ToTable("tblSiteMap");
            modelBuilder.Entity<SiteSettings>().ToTable("tblSiteSettings");
            modelBuilder.Entity<RoutConfig>().ToTable("tblRoutConfig");
            modelBuilder.Entity<RoleThreshold>().ToTable("tblRoleThreshold");
            modelBuilder.Entity<Survey>().ToTable("tblSurvey");
            modelBuilder.Entity<SurveyQuastion>().ToTable("tblSurveyQuastion");
            modelBuilder.Entity<WalletRequestCredit>().ToTable("tblWalletRequestCredit");
            modelBuilder.Entity<SocialMedia>().ToTable("tblSocialMedia");
            modelBuilder.Entity<SiteSettings_History>().ToTable("tblSiteSettings_History");
            modelBuilder.Entity<MLMSubscribePackage>().ToTable("tblMLMSubscribePackage");

            #region HasKeys
            // Each HasKey below uses an anonymous type with one member, which EF Core reads as a
            // single-column primary key on the referenced property. Only the referenced property
            // counts; the member name inside the anonymous type is ignored. Adding a second member
            // would make the key composite and change every foreign key that points at the entity.
            modelBuilder.Entity<MobileSessionData>().HasKey(c => new
            {
                Id = c.Id
            });
            modelBuilder.Entity<UnregisterCustomer>().HasKey(c => new
            {
                UnregisterCustomerId = c.UnregisterCustomerId
            });
            modelBuilder.Entity<UnregisterCustomerAssign>().HasKey(c => new
            {
                UnregisterCustomerAssignId = c.UnregisterCustomerAssignId
            });
            modelBuilder.Entity<ParamType>().HasKey(c => new
            {
                ParamTypeId = c.ParamTypeId
            });
            modelBuilder.Entity<WebService>().HasKey(c => new
            {
                WebServiceId = c.WebServiceId
            });
            modelBuilder.Entity<WebServiceParam>().HasKey(c => new
            {
                WebServiceParamId = c.WebServiceParamId
            });
            modelBuilder.Entity<WebServiceMethod>().HasKey(c => new
            {
                WebServiceMethodId = c.WebServiceMethodId
            });
            modelBuilder.Entity<WebServiceMethodType>().HasKey(c => new
            {
                WebServiceMethodTypeId = c.WebServiceMethodTypeId
            });
            modelBuilder.Entity<WebServiceRunLog>().HasKey(c => new
            {
                WebServiceRunLogId = c.WebServiceRunLogId
            });
            modelBuilder.Entity<WebServiceRunLogDetails>().HasKey(c => new
            {
                WebServiceRunLogDetailsId = c.WebServiceRunLogDetailsId
            });
            // WorkFlow's key is the principal side of the step, run log and B2B discount plan
            // links configured further down.
            modelBuilder.Entity<WorkFlow>().HasKey(c => new
            {
                WorkFlowId = c.WorkFlowId
            });
            // WorkFlowDetails is referenced by its own table (the predecessor link) as well as by
            // conditions, default parameters and step run records, so changing this key touches
            // all of them.
            modelBuilder.Entity<WorkFlowDetails>().HasKey(c => new
            {
                WorkFlowDetailsId = c.WorkFlowDetailsId
            });
            modelBuilder.Entity<WorkFlowDetailsCondition>().HasKey(c => new
            {
                WorkFlowDetailsConditionId = c.WorkFlowDetailsConditionId
            });
            modelBuilder.Entity<WorkFlowOprarteType>().HasKey(c => new
            {
                WorkFlowOprarteTypeId = c.WorkFlowOprarteTypeId
            });
            modelBuilder.Entity<WorkFlowType>().HasKey(c => new
            {
                WorkFlowTypeId = c.WorkFlowTypeId
            });
            modelBuilder.Entity<DatabaseObject>().HasKey(c => new
            {
                DatabaseObjectId = c.DatabaseObjectId
            });
            // CommandId is referenced from CommandParameter, WorkFlowDetails and DatabaseRunLog.
            modelBuilder.Entity<Command>().HasKey(c => new
            {
                CommandId = c.CommandId
            });
            modelBuilder.Entity<CommandParameter>().HasKey(c => new
            {
                CommandParameterId = c.CommandParameterId
            });
            modelBuilder.Entity<CommandParameterType>().HasKey(c => new
            {
                CommandParameterTypeId = c.CommandParameterTypeId
            });
            modelBuilder.Entity<CommandType>().HasKey(c => new
            {
                CommandTypeId = c.CommandTypeId
            });
            modelBuilder.Entity<WorkFlowRunLog>().HasKey(c => new
            {
                WorkFlowRunLogId = c.WorkFlowRunLogId
            });
            modelBuilder.Entity<WorkFlowRunLogDetails>().HasKey(c => new
            {
                WorkFlowRunLogDetailsId = c.WorkFlowRunLogDetailsId
            });
            modelBuilder.Entity<DatabaseRunLog>().HasKey(c => new
            {
                DatabaseRunLogId = c.DatabaseRunLogId
            });
            modelBuilder.Entity<DatabaseRunLogDetails>().HasKey(c => new
            {
                DatabaseRunLogDetailsId = c.DatabaseRunLogDetailsId
            });
            modelBuilder.Entity<WorkFlowInOutRelation>().HasKey(c => new
            {
                WorkFlowInOutRelationId = c.WorkFlowInOutRelationId
            });
            modelBuilder.Entity<WorkFlowDetailsDefaultParameter>().HasKey(c => new
            {
                WorkFlowDetailsDefaultParameterId = c.WorkFlowDetailsDefaultParameterId
            });
            modelBuilder.Entity<WorkFlowDetailsRunCondition>().HasKey(c => new
            {
                WorkFlowDetailsRunConditionId = c.WorkFlowDetailsRunConditionId
            });
            modelBuilder.Entity<ShoppingPageRunLog>().HasKey(c => new
            {
                ShoppingPageRunLogId = c.ShoppingPageRunLogId
            });
            modelBuilder.Entity<ShoppingPageRunLogDetails>().HasKey(c => new
            {
                ShoppingPageRunLogDetailsId = c.ShoppingPageRunLogDetailsId
            });
            modelBuilder.Entity<ShoppingPage>().HasKey(c => new
            {
                ShoppingPageId = c.ShoppingPageId
            });
            modelBuilder.Entity<ShoppingPageType>().HasKey(c => new
            {
                ShoppingPageTypeId = c.ShoppingPageTypeId
            });
            modelBuilder.Entity<MLMPlan>().HasKey(c => new
            {
                MLMPlanId = c.MLMPlanId
            });
            modelBuilder.Entity<Company>().HasKey(c => new
            {
                CompanyId = c.CompanyId
            });
            modelBuilder.Entity<TransactionProductType>().HasKey(c => new
            {
                TransactionProductTypeId = c.TransactionProductTypeId
            });
            // The key name BankAndTerminalId does not follow the TransactionBankAndTerminalId
            // pattern EF Core looks for, so convention alone would not pick it up as the key.
            modelBuilder.Entity<TransactionBankAndTerminal>().HasKey(c => new
            {
                BankAndTerminalId = c.BankAndTerminalId
            });
            modelBuilder.Entity<TransactionType>().HasKey(c => new
            {
                TransactionTypeId = c.TransactionTypeId
            });
            modelBuilder.Entity<AcademyAparat>().HasKey(c => new
            {
                AcademyAparatId = c.AcademyAparatId
            });
            modelBuilder.Entity<AcademyDoc>().HasKey(c => new
            {
                AcademyDocId = c.AcademyDocId
            });
            modelBuilder.Entity<AcademyExam>().HasKey(c => new
            {
                AcademyExamId = c.AcademyExamId
            });
            modelBuilder.Entity<News>().HasKey(c => new
            {
                NewsId = c.NewsId
            });
            modelBuilder.Entity<PartnerCompanies>().HasKey(c => new
            {
                PartnerCompaniesId = c.PartnerCompaniesId
            });
            modelBuilder.Entity<IncomeGeneration>().HasKey(c => new
            {
                IncomeGenerationId = c.IncomeGenerationId
            });
            modelBuilder.Entity<MakeIncomePlan>().HasKey(c => new
            {
                MakeIncomePlanId = c.MakeIncomePlanId
            });
            modelBuilder.Entity<Advertising>().HasKey(c => new
            {
                AdvertisingId = c.AdvertisingId
            });
            modelBuilder.Entity<Voucher>().HasKey(c => new
            {
                VoucherId = c.VoucherId
            });
            modelBuilder.Entity<VoucherStatus>().HasKey(c => new
            {
                VoucherStatusId = c.VoucherStatusId
            });
            modelBuilder.Entity<VoucherType>().HasKey(c => new
            {
                VoucherTypeId = c.VoucherTypeId
            });
            // Role rows are keyed by Id, the Identity key column. The RoleId foreign keys on
            // PageAndRole, AspNetRoleClaim and RoleThreshold all point here.
            modelBuilder.Entity<AspNetRole>().HasKey(c => new
            {
                Id = c.Id
            });
            modelBuilder.Entity<PageAndRole>().HasKey(c => new
            {
                PageAndRoleId = c.PageAndRoleId
            });
            modelBuilder.Entity<AspNetRoleClaim>().HasKey(c => new
            {
                Id = c.Id
            });
            modelBuilder.Entity<Message>().HasKey(c => new
            {
                MessageId = c.MessageId
            });
            modelBuilder.Entity<MessageUser>().HasKey(c => new
            {
                MessageUserId = c.MessageUserId
            });
            // SKUId does not match the SKUDataId pattern, so the key comes only from this call.
            modelBuilder.Entity<SKUData>().HasKey(c => new
            {
                SKUId = c.SKUId
            });
            modelBuilder.Entity<TemplateMessage>().HasKey(c => new
            {
                TemplateMessageId = c.TemplateMessageId
            });
            modelBuilder.Entity<MessageDetails>().HasKey(c => new
            {
                MessageDetailsId = c.MessageDetailsId
            });
            modelBuilder.Entity<SiteMap>().HasKey(c => new
            {
                SiteMapId = c.SiteMapId
            });
            // The key SiteSettingId is singular while the class is SiteSettings, so EF Core
            // convention would not find it without this call.
            modelBuilder.Entity<SiteSettings>().HasKey(c => new
            {
                SiteSettingId = c.SiteSettingId
            });
            modelBuilder.Entity<RoutConfig>().HasKey(c => new
            {
                RoutConfigId = c.RoutConfigId
            });
            modelBuilder.Entity<RoleThreshold>().HasKey(c => new
            {
                RoleThresholdId = c.RoleThresholdId
            });
            modelBuilder.Entity<Survey>().HasKey(c => new
            {
                SurveyId = c.SurveyId
            });
            modelBuilder.Entity<SurveyQuastion>().HasKey(c => new
            {
                SurveyQuastionId = c.SurveyQuastionId
            });
            modelBuilder.Entity<WalletRequestCredit>().HasKey(c => new
            {
                WalletRequestCreditId = c.WalletRequestCreditId
            });
            modelBuilder.Entity<SocialMedia>().HasKey(c => new
            {
                SocialMediaId = c.SocialMediaId
            });
            // SiteSettings_History is keyed separately from SiteSettings, and no relation is
            // configured between the two tables here.
            modelBuilder.Entity<SiteSettings_History>().HasKey(c => new
            {
                SiteSettings_HistoryID = c.SiteSettings_HistoryID
            });

            modelBuilder.Entity<B2BDiscountPlan>().HasKey(c => new
            {
                B2BDiscountPlanId = c.B2BDiscountPlanId
            });
            modelBuilder.Entity<DiscountPlan>().HasKey(c => new
            {
                DiscountPlanId = c.DiscountPlanId
            });
            modelBuilder.Entity<DiscountPlanUser>().HasKey(c => new
            {
                DiscountPlanUserId = c.DiscountPlanUserId
            });

            modelBuilder.Entity<MLMSubscribePackage>().HasKey(c => new
            {
                MLMSubscribePackageId = c.MLMSubscribePackageId
            });
            #endregion
            #region Fks
            // Each block below is a one-to-many link. HasOne names the reference on the dependent,
            // WithMany names the collection on the principal, and HasForeignKey names the column
            // holding the principal's key. A non-nullable foreign key makes the link required, and
            // by EF Core default deleting the principal cascades to its dependents. A nullable key
            // makes the link optional, and EF Core clears the key in tracked dependents instead.
            // Here each WebServiceParam is typed by one ParamType.
            modelBuilder.Entity<WebServiceParam>()
                .HasOne(p => p.CurrentParamType)
                .WithMany(d => d.WebServiceParams)
                .HasForeignKey(p => p.ParamTypeId);

            // A parameter belongs to one web service method, so a method's parameter list is read
            // through its WebServiceParams collection. This table is also the target of the in/out
            // and default-parameter links further down.
            modelBuilder.Entity<WebServiceParam>()
                .HasOne(p => p.CurrentWebServiceMethod)
                .WithMany(d => d.WebServiceParams)
                    .HasForeignKey(p => p.WebServiceMethodId);

            // The web service definitions form a chain: WebServiceType has many WebService rows,
            // each with many WebServiceMethod rows, each with many WebServiceParam rows.
            modelBuilder.Entity<WebService>()
                .HasOne(p => p.CurrentWebServiceType)
                .WithMany(d => d.WebServices)
                .HasForeignKey(p => p.WebServiceTypeId);
            modelBuilder.Entity<WebServiceMethod>()
                .HasOne(p => p.CurrentWebService)
                .WithMany(d => d.WebServiceMethods)
                .HasForeignKey(p => p.WebServiceId);

            // Each method is also classed by a WebServiceMethodType, which run log details below
            // reference too.
            modelBuilder.Entity<WebServiceMethod>()
                .HasOne(p => p.CurrentWebServiceMethodType)
                .WithMany(d => d.WebServiceMethods)
                .HasForeignKey(p => p.WebServiceMethodTypeId);

            // A WebServiceRunLog row points at both the service and the method it logs, and,
            // through the WorkFlowRunLogId link further down, at the workflow run it belongs to.
            modelBuilder.Entity<WebServiceRunLog>()
                .HasOne(p => p.CurrentWebService)
                .WithMany(d => d.WebServiceRunLogs)
                .HasForeignKey(p => p.WebServiceId);

            modelBuilder.Entity<WebServiceRunLog>()
                .HasOne(p => p.CurrentWebServiceMethod)
                .WithMany(d => d.WebServiceRunLogs)
                .HasForeignKey(p => p.WebServiceMethodId);

            // Detail rows hang off one web service run log. Each also carries a method type and,
            // further down, the step run record it belongs to.
            modelBuilder.Entity<WebServiceRunLogDetails>()
                .HasOne(p => p.CurrentWebServiceRunLog)
                .WithMany(d => d.WebServiceRunLogDetailses)
                .HasForeignKey(p => p.WebServiceRunLogId);

            modelBuilder.Entity<WebServiceRunLogDetails>()
                .HasOne(p => p.CurrentWebServiceMethodType)
                .WithMany(d => d.WebServiceRunLogDetailses)
                .HasForeignKey(p => p.WebServiceMethodTypeId);

            // A WorkFlowDetails row is one step of a WorkFlow. Through the links below, a step can
            // reference a workflow type, a web service method, a command and a shopping page.
            modelBuilder.Entity<WorkFlowDetails>()
                .HasOne(p => p.CurrentWorkFlow)
                .WithMany(d => d.WorkFlowDetailses)
                .HasForeignKey(p => p.WorkFlowId);

            modelBuilder.Entity<WorkFlowDetails>()
                .HasOne(p => p.CurrentWorkFlowType)
                .WithMany(d => d.WorkFlowDetailses)
                .HasForeignKey(p => p.WorkFlowTypeId);

            // Steps chain to themselves through BeforeWorkFlowDetailsId: each step names its
            // predecessor, and NextWorkFlowDetailses lists the steps that name it, so one step can
            // have several followers. A step without a predecessor can exist only if this column
            // allows null.
            modelBuilder.Entity<WorkFlowDetails>()
                .HasOne(p => p.CurrentBeforeWorkFlowDetails)
                .WithMany(d => d.NextWorkFlowDetailses)
                .HasForeignKey(p => p.BeforeWorkFlowDetailsId);

            // The step's web service method link is the principal for WorkFlowDetailses on
            // WebServiceMethod, alongside its parameters and run logs.
            modelBuilder.Entity<WorkFlowDetails>()
                .HasOne(p => p.CurrentWebServiceMethod)
                .WithMany(d => d.WorkFlowDetailses)
                .HasForeignKey(p => p.WebServiceMethodId);

            // Conditions belong to one step. Each also references, through
            // CurrentBeforeConditionParameter, a row whose type exposes WorkFlowDetailsConditions,
            // plus an operate type and, further down, a CommandParameter.
            modelBuilder.Entity<WorkFlowDetailsCondition>()
                .HasOne(p => p.CurrentWorkFlowDetails)
                .WithMany(d => d.WorkFlowDetailsConditions)
                .HasForeignKey(p => p.WorkFlowDetailsId);

            modelBuilder.Entity<WorkFlowDetailsCondition>()
                .HasOne(p => p.CurrentBeforeConditionParameter)
                .WithMany(d => d.WorkFlowDetailsConditions)
                .HasForeignKey(p => p.BeforeConditionParameterId);

            // The foreign key is named WorkFlowOperateTypeId while the entity is
            // WorkFlowOprarteType, so both names must be kept as they are when either side is
            // changed.
            modelBuilder.Entity<WorkFlowDetailsCondition>()
                .HasOne(p => p.CurrentWorkFlowOperateType)
                .WithMany(d => d.WorkFlowDetailsConditions)
                .HasForeignKey(p => p.WorkFlowOperateTypeId);

            // Command reaches DatabaseObject through DatabaseId, a name that matches neither the
            // navigation nor the principal key DatabaseObjectId. This explicit HasForeignKey is
            // what connects them, and DatabaseRunLog below uses the same column name.
            modelBuilder.Entity<Command>()
                .HasOne(p => p.CurrentDatabaseObject)
                .WithMany(d => d.Commands)
                .HasForeignKey(p => p.DatabaseId);

            // Each command is classed by one CommandType, which DatabaseRunLogDetails also
            // references below.
            modelBuilder.Entity<Command>()
                .HasOne(p => p.CurrentCommandType)
                .WithMany(d => d.Commands)
                .HasForeignKey(p => p.CommandTypeId);




            // A command owns its parameters. With a required key, deleting a command cascades to
            // its parameters and, by default, to any rows that require those parameters.
            modelBuilder.Entity<CommandParameter>()
                .HasOne(p => p.CurrentCommand)
                .WithMany(d => d.CommandParameters)
                .HasForeignKey(p => p.CommandId);

            // The property names CurrentCommandParamterType and CommandParamterTypeId keep their
            // spelling; EF Core binds to them by lambda, so renaming either must happen on the
            // entity too.
            modelBuilder.Entity<CommandParameter>()
                .HasOne(p => p.CurrentCommandParamterType)
                .WithMany(d => d.CommandParameters)
                .HasForeignKey(p => p.CommandParamterTypeId);

            // This second link from WorkFlowDetailsCondition lets a condition reference a command
            // parameter, in addition to the parameter reached through
            // CurrentBeforeConditionParameter above.
            modelBuilder.Entity<WorkFlowDetailsCondition>()
                .HasOne(p => p.CurrentBeforeConditionCommandParameter)
                .WithMany(d => d.WorkFlowDetailsConditions)
                .HasForeignKey(p => p.BeforeConditionCommandParameterId);

            // A step can reference a command. Together with the method and shopping page links,
            // this gives a step three independent targets in the mapping.
            modelBuilder.Entity<WorkFlowDetails>()
                .HasOne(p => p.CurrentCommand)
                .WithMany(d => d.WorkFlowDetailses)
                .HasForeignKey(p => p.CommandId);

            // Execution side: a WorkFlowRunLog row belongs to one WorkFlow, and
            // WorkFlowRunLogDetails rows below belong to one run and one step definition.
            modelBuilder.Entity<WorkFlowRunLog>()
                .HasOne(p => p.CurrentWorkFlow)
                .WithMany(d => d.WorkFlowRunLogs)
                .HasForeignKey(p => p.WorkFlowId);

            // Linking each step run record to its WorkFlowDetails lets a run be compared with the
            // definition it executed.
            modelBuilder.Entity<WorkFlowRunLogDetails>()
                .HasOne(p => p.CurrentWorkFlowDetails)
                .WithMany(d => d.WorkFlowRunLogDetailses)
                .HasForeignKey(p => p.WorkFlowDetailsId);

            modelBuilder.Entity<WorkFlowRunLogDetails>()
                .HasOne(p => p.CurrentWorkFlowRunLog)
                .WithMany(d => d.WorkFlowRunLogDetailses)
                .HasForeignKey(p => p.WorkFlowRunLogId);

            // A DatabaseRunLog row points at the command it ran, the database object (again
            // through DatabaseId) and the workflow run that contains it.
            modelBuilder.Entity<DatabaseRunLog>()
                .HasOne(p => p.CurrentCommand)
                .WithMany(d => d.DatabaseRunLogs)
                .HasForeignKey(p => p.CommandId);

            modelBuilder.Entity<DatabaseRunLog>()
                .HasOne(p => p.CurrentDatabaseObject)
                .WithMany(d => d.DatabaseRunLogs)
                .HasForeignKey(p => p.DatabaseId);

            modelBuilder.Entity<DatabaseRunLog>()
                .HasOne(p => p.CurrentWorkFlowRunLog)
                .WithMany(d => d.DatabaseRunLogs)
                .HasForeignKey(p => p.WorkFlowRunLogId);

            // DatabaseRunLogDetails rows belong to one database run log and one step run record,
            // and also carry a command type.
            modelBuilder.Entity<DatabaseRunLogDetails>()
                .HasOne(p => p.CurrentCommandType)
                .WithMany(d => d.DatabaseRunLogDetailses)
                .HasForeignKey(p => p.CommandTypeId);

            modelBuilder.Entity<DatabaseRunLogDetails>()
                .HasOne(p => p.CurrentDatabaseRunLog)
                .WithMany(d => d.DatabaseRunLogDetailses)
                .HasForeignKey(p => p.DatabaseRunLogId);

            modelBuilder.Entity<DatabaseRunLogDetails>()
                .HasOne(p => p.CurrentWorkFlowRunLogDetails)
                .WithMany(d => d.DatabaseRunLogDetailses)
                .HasForeignKey(p => p.WorkFlowRunLogDetailsId);

            // WorkFlowInOutRelation has four links into two principal types: two to
            // CommandParameter and two to WebServiceParam, each pair split into a ForIn and a
            // ForOut collection. Because two links join the same pair of types, EF Core cannot
            // pair the navigations by convention, so each is configured explicitly here. When
            // changing a pair's delete behaviour, note that SQL Server refuses two cascading
            // foreign keys from one table to the same table.
            modelBuilder.Entity<WorkFlowInOutRelation>()
                .HasOne(p => p.CurrentInCommandParameter)
                .WithMany(d => d.WorkFlowInOutRelationsForIn)
                .HasForeignKey(p => p.InCommandParameterId);

            modelBuilder.Entity<WorkFlowInOutRelation>()
                .HasOne(p => p.CurrentOutCommandParameter)
                .WithMany(d => d.WorkFlowInOutRelationsForOut)
                .HasForeignKey(p => p.OutCommandParameterId);

            // The web service side mirrors the command side: InWebServiceParamId fills
            // WorkFlowInOutRelationsForIn, and OutWebServiceParamId fills
            // WorkFlowInOutRelationsForOut.
            modelBuilder.Entity<WorkFlowInOutRelation>()
                .HasOne(p => p.CurrentInWebServiceParam)
                .WithMany(d => d.WorkFlowInOutRelationsForIn)
                .HasForeignKey(p => p.InWebServiceParamId);

            modelBuilder.Entity<WorkFlowInOutRelation>()
                .HasOne(p => p.CurrentOutWebServiceParam)
                .WithMany(d => d.WorkFlowInOutRelationsForOut)
                .HasForeignKey(p => p.OutWebServiceParamId);

            // Web service run logs hang off the workflow run, like database and shopping page run
            // logs, so all logs of one run can be reached from its WorkFlowRunLog.
            modelBuilder.Entity<WebServiceRunLog>()
                .HasOne(p => p.CurrentWorkFlowRunLog)
                .WithMany(d => d.WebServiceRunLogs)
                .HasForeignKey(p => p.WorkFlowRunLogId);

            // Web service log details also point at the step run record, the same
            // WorkFlowRunLogDetails row the database and shopping page details use.
            modelBuilder.Entity<WebServiceRunLogDetails>()
                .HasOne(p => p.CurrentWorkFlowRunLogDetails)
                .WithMany(d => d.WebServiceRunLogDetailses)
                .HasForeignKey(p => p.WorkFlowRunLogDetailsId);

            modelBuilder.Entity<WebServiceRunLogDetails>()
                .HasOne(p => p.CurrentWorkFlowRunLogDetails)
                .WithMany(d => d.WebServiceRunLogDetailses)
                .HasForeignKey(p => p.WorkFlowRunLogDetailsId);

            // A default parameter row belongs to one step and can reference a command parameter or
            // a web service parameter. The web service side uses the column WebServiceParameterId,
            // not WebServiceParamId.
            modelBuilder.Entity<WorkFlowDetailsDefaultParameter>()
                .HasOne(p => p.CurrentCommandParameter)
                .WithMany(d => d.WorkFlowDetailsDefaultParameters)
                .HasForeignKey(p => p.CommandParameterId);

            modelBuilder.Entity<WorkFlowDetailsDefaultParameter>()
                .HasOne(p => p.CurrentWebServiceParam)
                .WithMany(d => d.WorkFlowDetailsDefaultParameters)
                .HasForeignKey(p => p.WebServiceParameterId);

            modelBuilder.Entity<WorkFlowDetailsDefaultParameter>()
                .HasOne(p => p.CurrentWorkFlowDetails)
                .WithMany(d => d.WorkFlowDetailsDefaultParameters)
                .HasForeignKey(p => p.WorkFlowDetailsId);

            // Each run condition row links one condition definition to one step run record,
            // pairing the definition side with the execution side.
            modelBuilder.Entity<WorkFlowDetailsRunCondition>()
                .HasOne(p => p.CurrentWorkFlowDetailsCondition)
                .WithMany(d => d.WorkFlowDetailsRunConditions)
                .HasForeignKey(p => p.WorkFlowDetailsConditionId);

            modelBuilder.Entity<WorkFlowDetailsRunCondition>()
                .HasOne(p => p.CurrentWorkFlowRunLogDetails)
                .WithMany(d => d.WorkFlowDetailsRunConditions)
                .HasForeignKey(p => p.WorkFlowRunLogDetailsId);

            // Shopping page run logs attach to a workflow run. Their details, below, point at the
            // shopping page log, the step run record and the shopping page itself.
            modelBuilder.Entity<ShoppingPageRunLog>()
                .HasOne(p => p.CurrentWorkFlowRunLog)
                .WithMany(d => d.ShoppingPageRunLogs)
                .HasForeignKey(p => p.WorkFlowRunLogId);

            modelBuilder.Entity<ShoppingPageRunLogDetails>()
                .HasOne(p => p.CurrentShoppingPageRunLog)
                .WithMany(d => d.ShoppingPageRunLogDetailses)
                .HasForeignKey(p => p.ShoppingPageRunLogId);

            modelBuilder.Entity<ShoppingPageRunLogDetails>()
                .HasOne(p => p.CurrentWorkFlowRunLogDetails)
                .WithMany(d => d.ShoppingPageRunLogDetailses)
                .HasForeignKey(p => p.WorkFlowRunLogDetailsId);

            // The foreign key property is spelled ShoopingPageId on the step, while
            // ShoppingPageRunLogDetails uses ShoppingPageId; both names are as the entities
            // declare them.
            modelBuilder.Entity<WorkFlowDetails>()
                    .HasOne(p => p.CurrentShoppingPage)
                    .WithMany(d => d.WorkFlowDetailses)
                        .HasForeignKey(p => p.ShoopingPageId);

            modelBuilder.Entity<ShoppingPageRunLogDetails>()
            .HasOne(p => p.CurrentShoppingPage)
            .WithMany(d => d.ShoppingPageRunLogDetailses)
            .HasForeignKey(p => p.ShoppingPageId);

            // Each shopping page is classed by one ShoppingPageType, whose ShoppingPages
            // collection lists the pages of that type.
            modelBuilder.Entity<ShoppingPage>()
            .HasOne(p => p.CurrentShoppingPageType)
            .WithMany(d => d.ShoppingPages)
            .HasForeignKey(p => p.ShoppingPageTypeId);

            // Product types belong to a Company. Product types are referenced in turn by SKUs,
            // role thresholds and discount plans below.
            modelBuilder.Entity<TransactionProductType>()
            .HasOne(p => p.CurrentCompany)
            .WithMany(d => d.TransactionProductTypes)
            .HasForeignKey(p => p.CompanyId);

            // Vouchers carry a status and a type. Both are lookup tables, so changing a voucher's
            // state means changing VoucherStatusId, not editing the status row.
            modelBuilder.Entity<Voucher>()
                    .HasOne(p => p.CurrentVoucherStatus)
                    .WithMany(d => d.Vouchers)
                        .HasForeignKey(p => p.VoucherStatusId);

            modelBuilder.Entity<Voucher>()
                .HasOne(p => p.CurrentVoucherType)
                .WithMany(d => d.Vouchers)
                .HasForeignKey(p => p.VoucherTypeId);

            // Page permissions join pages to roles through RoleId, which refers to the role's Id
            // key.
            modelBuilder.Entity<PageAndRole>()
                .HasOne(p => p.CurrentAspNetRole)
                .WithMany(d => d.PageAndRoles)
                .HasForeignKey(p => p.RoleId);

            // Role claims use the same RoleId column name as Identity's AspNetRoleClaims table, so
            // the mapping matches that table's layout.
            modelBuilder.Entity<AspNetRoleClaim>()
                .HasOne(p => p.CurrentAspNetRole)
                .WithMany(d => d.AspNetRoleClaims)
                .HasForeignKey(p => p.RoleId);

            // MessageUser rows belong to one message. This is the only relation that reaches
            // MessageUser, which has no DbSet of its own.
            modelBuilder.Entity<MessageUser>()
                .HasOne(p => p.CurrentMessage)
                .WithMany(d => d.MessageUsers)
                .HasForeignKey(p => p.MessageId);

            // An SKU is classified by both a transaction type and a product type, and each
            // principal lists it in its SKUDatas collection.
            modelBuilder.Entity<SKUData>()
            .HasOne(p => p.CurrentTransactionType)
            .WithMany(d => d.SKUDatas)
            .HasForeignKey(p => p.TransactionTypeId);

            modelBuilder.Entity<SKUData>()
            .HasOne(p => p.CurrentTransactionProductType)
            .WithMany(d => d.SKUDatas)
            .HasForeignKey(p => p.TransactionProductTypeId);

            // A message can be based on a template, and MessageDetails rows below belong to one
            // message.
            modelBuilder.Entity<Message>()
                .HasOne(p => p.CurrentTemplateMessage)
                .WithMany(d => d.Messages)
                .HasForeignKey(p => p.TemplateMessageId);

            modelBuilder.Entity<MessageDetails>()
            .HasOne(p => p.CurrentMessage)
            .WithMany(d => d.MessageDetailses)
            .HasForeignKey(p => p.MessageId);

            // A role threshold pairs one role with one product type, so each combination is stored
            // as one row.
            modelBuilder.Entity<RoleThreshold>()
            .HasOne(p => p.CurrentAspNetRole)
            .WithMany(d => d.RoleThresholds)
            .HasForeignKey(p => p.RoleId);

            modelBuilder.Entity<RoleThreshold>()
            .HasOne(p => p.CurrentTransactionProductType)
            .WithMany(d => d.RoleThresholds)
            .HasForeignKey(p => p.TransactionProductTypeId);

            // Questions belong to one survey through SurveyId.
            modelBuilder.Entity<SurveyQuastion>()
            .HasOne(p => p.CurrentSurvey)
            .WithMany(d => d.SurveyQuastions)
            .HasForeignKey(p => p.SurveyId);

            // A B2B discount plan references a product type through CurrentProductType and
            // ProductTypeId, and a WorkFlow through WorkflowId, whose casing differs from
            // WorkFlowId used elsewhere.
            modelBuilder.Entity<B2BDiscountPlan>()
            .HasOne(p => p.CurrentProductType)
            .WithMany(d => d.B2BDiscountPlans)
            .HasForeignKey(p => p.ProductTypeId);

            modelBuilder.Entity<B2BDiscountPlan>()
            .HasOne(p => p.CurrentWorkFlow)
            .WithMany(d => d.B2BDiscountPlans)
            .HasForeignKey(p => p.WorkflowId);

            // A discount plan is scoped by a product type and a transaction type, and
            // DiscountPlanUser rows attach users to one plan.
            modelBuilder.Entity<DiscountPlan>()
            .HasOne(p => p.CurrentTransactionProductType)
            .WithMany(d => d.DiscountPlans)
            .HasForeignKey(p => p.TransactionProductTypeId);

            modelBuilder.Entity<DiscountPlan>()
            .HasOne(p => p.CurrentTransactionType)
            .WithMany(d => d.DiscountPlans)
            .HasForeignKey(p => p.TransactionTypeId);

            modelBuilder.Entity<DiscountPlanUser>()
            .HasOne(p => p.CurrentDiscountPlan)
            .WithMany(d => d.DiscountPlanUsers)
            .HasForeignKey(p => p.DiscountPlanId);

            // Assignment rows belong to one unregistered customer, whose UnregisterCustomerAssigns
            // collection lists them.
            modelBuilder.Entity<UnregisterCustomerAssign>()
            .HasOne(p => p.CurrentUnregisterCustomer)
            .WithMany(d => d.UnregisterCustomerAssigns)
            .HasForeignKey(p => p.UnregisterCustomerId);

            #endregion
        }
    }
}
