/*
 * Keeps a trading client's local SQLite data: stock condition orders, trade error messages,
 * tradable symbols and stop-order records, each in its own table. The static constructor builds
 * the single shared `Instance` and runs `InitDB`, which sets the connection string on the shared
 * helper, creates the file and any missing tables or columns, and then prunes old rows. Every
 * later call goes through the `sqliteHelper` field, so it relies on that setup having run first.
 * Write methods catch their own failures and return false; read methods log and return what they
 * managed to build.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using GALMEZA.Common;
using GALMEZA.Common.Logs;
using GALMEZA.Service.Model;
using GALMEZA.Service.Storage.Dict;
using GALMEZA.Service.Storage.Model;

namespace GALMEZA.Service.Storage
{
    /// <summary>
    /// Table-backed implementation of `IStorage`. It keeps no per-instance data of its own, only
    /// the shared helper, so every instance reads and writes the same database file.
    /// </summary>
    public class SqliteStorage : IStorage
    {
        /// <summary>
        /// The password is read from the app setting `Storage_DBPassword`, with the given literal
        /// as the fallback. It is used both to create the file and to build the connection string,
        /// so the two must match for an existing file to open.
        /// </summary>
        private static readonly string _DBPassword = ConfigHelper.GetAppSetting("Storage_DBPassword", "<DB_PASSWORD>");
        private static readonly string _DBFileName = "OrderInfoTest.db";
        /// <summary>
        /// Serializes `AddStockOrder` insert/Id-read pairs across all threads in this process.
        /// Other methods do not take it.
        /// </summary>
        private static readonly object _stockOrderLock = new object();

        /// <summary>
        /// Assigned once by the static constructor; the public setter lets other code replace it.
        /// </summary>
        public static SqliteStorage Instance { get; set; }

        /// <summary>
        /// Runs once, on first use of the type, after the static fields above are set. That order
        /// matters because `InitDB` reads `_DBPassword` and `_DBFileName`. The instance field
        /// `sqliteHelper` is set by the constructor call before `InitDB` runs.
        /// </summary>
        static SqliteStorage()
        {
            if (Instance == null)
            {
                Instance = new SqliteStorage();
                Instance.InitDB();
            }
        }

        /// <summary>
        /// 初始化数据库
        /// </summary>
        public void InitDB()
        {
            // Must come first: every later step, including the existence checks, runs SQL through
            // the helper, which needs this connection string.
            sqliteHelper.SetConnectionString(GetDBFilePath(), _DBPassword);
            if (!IsExistsDB(_DBFileName))
            {
                CreateDB(_DBFileName);
            }
            // Runs even when the file already existed, so an older file gains any missing tables,
            // the `ConditionId` layout and the `Platform` column.
            CreateTable();

            //初始化数据
            InitErrorMsg();
            // Pruning runs only after `CreateTable`, because the deletes would fail against a
            // missing table. `InitErrorMsg` and `InitSymbols` are not wrapped in a try here, so a
            // failure in them propagates out of `InitDB` and the static constructor.
            // `InitOpenStopOrder` catches and logs its own errors.
            InitSymbols();
            InitOpenStopOrder();

        }

        /// <summary>
        /// 创建数据库
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public bool CreateDB(string dbName)
        {
            // The file name always comes from `_DBFileName` through `GetDBFilePath`, not from
            // `dbName`. If the file is already present, nothing is created and the result is true.
            string filePath = GetDBFilePath();

            if (!System.IO.File.Exists(filePath))
            {
                try
                {
                    // The helper creates an encrypted file with the configured password. Any
                    // failure is logged and reported as false. `InitDB` ignores the result and
                    // goes on to `CreateTable`.
                    sqliteHelper.CreateDB(true, filePath, _DBPassword);
                }
                catch (Exception ex)
                {
                    Logger.Singleton.Info("创建Sqlite数据库失败！", ex);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the full path under a fixed subfolder of the user's roaming application-data
        /// folder. It creates that folder if it is missing, so calling it has a side effect on
        /// disk.
        /// </summary>
        private string GetDBFilePath()
        {
            string appPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VTradePro");
            if (!System.IO.Directory.Exists(appPath))
            {
                System.IO.Directory.CreateDirectory(appPath);
            }

            return System.IO.Path.Combine(appPath, _DBFileName);

        }



        /// <summary>
        /// 创建表
        /// </summary>
        /// <returns></returns>
        public bool CreateTable()
        {
            // Each table is created only when `sqlite_master` lacks it. Any SQL failure aborts the
            // remaining steps, is logged, and gives false.
            try
            {
                // 创建单表
                if (!IsExistsTable("OpenedStopOrder"))
                {
                    // The composite key (`StopType`, `ConditionId`) lets one condition hold one
                    // row per stop type. A second insert with the same pair fails in
                    // `SaveOpenedStopOrder`.
                    sqliteHelper.ExecuteNonQuery(@"CREATE TABLE OpenedStopOrder (
                        EntrustId     VARCHAR (50),
                        Symbol        VARCHAR (16),
                        EntrustAmount INT,
                        EntrustPrice  DECIMAL,
                        StopAmount    INT,
                        StopPrice     DECIMAL       DEFAULT (0),
                        CreateTime    VARCHAR,
                        IsStopOrder   INT           DEFAULT (0),
                        EntrustSide   VARCHAR,
                        StopType      VARCHAR (10),
                        IsFillDeliver INT           DEFAULT (0),
                        StopId        VARCHAR (100),
                        RequestId     VARCHAR (100),
                        ConditionId   VARCHAR (100),
                        PRIMARY KEY (
                            StopType,
                            ConditionId
                        )
                    );");

                }
                else if (!IsExistsColumn("OpenedStopOrder", "%ConditionId%"))
                {
                    // An existing table whose stored CREATE text lacks `ConditionId` is dropped
                    // and rebuilt in one batch. Every stored stop-order row in it is lost, not
                    // migrated.
                    string sql = @"DROP TABLE OpenedStopOrder;
                            CREATE TABLE OpenedStopOrder (
                                EntrustId     VARCHAR (50),
                                Symbol        VARCHAR (16),
                                EntrustAmount INT,
                                EntrustPrice  DECIMAL,
                                StopAmount    INT,
                                StopPrice     DECIMAL       DEFAULT (0),
                                CreateTime    VARCHAR,
                                IsStopOrder   INT           DEFAULT (0),
                                EntrustSide   VARCHAR,
                                StopType      VARCHAR (10),
                                IsFillDeliver INT           DEFAULT (0),
                                StopId        VARCHAR (100),
                                RequestId     VARCHAR (100),
                                ConditionId   VARCHAR (100),
                                PRIMARY KEY (
                                    StopType,
                                    ConditionId
                                )
                            );";
                    sqliteHelper.ExecuteNonQuery(sql);
                }

                // StockOrder.CreateTime defaults to local time with whole seconds. AddStockOrder
                // finds the row it just inserted by its Id.
                if (!IsExistsTable("StockOrder"))
                {

                    // `IsCreate` and `IsOrder` start at 0. `AddStockOrder` sets `IsCreate` to 1
                    // once it has stamped `OrderNo`, and `EditStockOrder` sets `IsOrder` to 1.
                    // `ConditionStockNum` has no default.
                    sqliteHelper.ExecuteNonQuery(@"CREATE TABLE StockOrder (Id INTEGER PRIMARY KEY ASC AUTOINCREMENT NOT NULL UNIQUE DEFAULT (0),Account STRING NOT NULL,OrderType TEXT, StockCode TEXT,Ratio DOUBLE DEFAULT (0), Price DECIMAL DEFAULT (0), StockNum INT DEFAULT (0),OrderNo VARCHAR,CostPrice DECIMAL DEFAULT (0),CreateTime DATETIME DEFAULT (datetime('now', 'localtime')),Level INT DEFAULT (1), ConditionStockNum INT, BuyOrSell STRING,IsCreate BOOLEAN DEFAULT (0),IsOrder BOOLEAN DEFAULT (0))");
                }

                if (!IsExistsTable("Symbol"))
                {
                    // `LastTradingDay` is compared with `date('now')` in `GetSymbols`, and null
                    // values of one type are purged by `InitSymbols`.
                    sqliteHelper.ExecuteNonQuery(@"CREATE TABLE Symbol (Symbol VARCHAR(100), Name VARCHAR(500), Pinyin VARCHAR(1000),PyInitials VARCHAR(500), Type INT(10),LastTradingDay Date)");
                }

                if (!IsExistsTable("ErrorMsg"))
                {
                    // `CreateTime` is stored as text. `AddErrorMsg` always writes it as
                    // `yyyy-MM-dd HH:mm:ss`, which lets `strftime` in `InitErrorMsg` parse it and
                    // lets text ordering in `GetErrorMsg` sort it by time.
                    sqliteHelper.ExecuteNonQuery(@"CREATE TABLE ErrorMsg (Id INTEGER PRIMARY KEY ASC AUTOINCREMENT NOT NULL UNIQUE DEFAULT (0),Account VARCHAR(20),Symbol VARCHAR(20), OperateType VARCHAR(10),ErrorCode INT, Msg VARCHAR(50), CreateTime VARCHAR(50),Platform VARCHAR(4))");
                }
                else if (!IsExistsColumn("ErrorMsg", "%Platform%"))
                {
                    //增加平台字段
                    sqliteHelper.ExecuteNonQuery(@" alter table ErrorMsg add column Platform varchar(4);");
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("创建Sqlite数据库创建表异常！", ex);
                return false;
            }
        }

        /// <summary>
        /// 是否存在依据filePath判断DB
        /// </summary>
        /// <param name="dbName">DB文件名</param>
        /// <returns></returns>
        public bool IsExistsDB(string dbName)
        {
            // Builds the same path as `GetDBFilePath` from the given name, but without creating
            // the folder.
            var dbInfo = new System.IO.FileInfo(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VTradePro", dbName));
            // A zero-length file counts as absent, as does a missing one.
            return dbInfo.Exists && dbInfo.Length > 0;
        }

        /// <summary>
        /// 判断是否存在表
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public bool IsExistsTable(string tableName)
        {
            var parms = new SQLiteParameter[]
            {
                new SQLiteParameter("@TableName",tableName)
            };

            // Matches the exact table name among `sqlite_master` entries of type `table`. A null
            // result from the helper is treated as not found.
            string strSql = "select name from sqlite_master where type = 'table' and name=@TableName";
            var dataTable = sqliteHelper.ExecuteQuery(strSql, parms);

            if (dataTable != null)
            {
                if (dataTable.Rows.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 是否存在列
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="cloumn"></param>
        /// <returns></returns>
        public bool IsExistsColumn(string tableName, string cloumn)
        {
            var parms = new SQLiteParameter[]
            {
                new SQLiteParameter("@TableName",tableName),
                new SQLiteParameter("@Cloumn",cloumn)
            };

            // `cloumn` is a LIKE pattern applied to the table's stored CREATE statement, not to a
            // column list. Callers wrap the name in `%`, so any occurrence of the text anywhere in
            // that statement counts, and LIKE ignores ASCII case. Example: `%Platform%` matches
            // once the `ALTER` has added the column, because SQLite rewrites the stored statement.
            string strSql = @"select name from sqlite_master where type = 'table' and name=@TableName and  sql like @Cloumn";
            var dataTable = sqliteHelper.ExecuteQuery(strSql, parms);

            if (dataTable != null)
            {
                if (dataTable.Rows.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        public bool IsExistsTableColumn(string tableName, string columnNmae)
        {
            // The table name is placed inside square brackets with every `]` doubled, so it stays
            // one identifier. A null name becomes an empty one.
            string strSql = "PRAGMA table_info([" + (tableName ?? string.Empty).Replace("]", "]]") + "])";
            using (var reader = sqliteHelper.ExecuteReader(strSql))
            {
                while (reader.Read())
                {
                    if (reader["name"].Equals(columnNmae))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 插入条件单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public bool AddStockOrder(StockOrder order, string account)
        {
            // `Id`, `OrderNo`, `CreateTime`, `IsCreate` and `IsOrder` are left to defaults or to
            // the update that follows.
            string insertSql =
                "insert into StockOrder(Account,OrderType,StockCode,Ratio,Price,StockNum,Level,ConditionStockNum,BuyOrSell,CostPrice) values(@Account,@OrderType,@StockCode,@Ratio,@Price,@StockNum,@Level,@ConditionStockNum,@BuyOrSell,@CostPrice)";
            var parms = new SQLiteParameter[] {
                new SQLiteParameter("@Account",account),
                new SQLiteParameter("@OrderType",order.OrderType),
                new SQLiteParameter("@StockCode",order.StockCode),
                new SQLiteParameter("@Ratio",order.Ratio),
                new SQLiteParameter("@Price",order.Price),
                new SQLiteParameter("@StockNum",order.StockNum),
                new SQLiteParameter("@Level",order.Level),
                new SQLiteParameter("@ConditionStockNum",order.ConditionStockNum),
                new SQLiteParameter("@BuyOrSell",order.BuyOrSell),
                new SQLiteParameter("@CostPrice",order.CostPrice),
            };

            try
            {
                // Sets only the in-memory order, to a local time-of-day string. The stored
                // `CreateTime` comes from the column default, so the two values differ in format.
                order.CreateTime = DateTime.Now.ToLongTimeString();
                //生成新下单编号
                string seletIdSql = "select Id from StockOrder Order by Id Desc limit 0,1";
                // The insert and the read of the highest Id run under one lock, so the Id read is
                // the new row's.
                int id;
                lock (_stockOrderLock)
                {
                    sqliteHelper.ExecuteNonQuery(insertSql, parms);
                    // `LIMIT 0,1` means offset 0, count 1, which gives the row with the largest
                    // `Id`. `ExecuteScalar` returns its first column.
                    id = Convert.ToInt32(sqliteHelper.ExecuteScalar(seletIdSql));
                }
                // The order number is the UTC+8 calendar date as `yyyyMMdd`, then `000`, then the
                // Id with no padding. For Id 42 it is the eight date digits followed by `00042`;
                // for Id 1234 it is followed by `0001234`. Its length therefore grows with the Id.
                var createCode = (DateTime.Now.ToUniversalTime().AddHours(8)).ToString("yyyyMMdd") + "000" + id.ToString();
                string updateSql = "update StockOrder set OrderNo = @CreateCode ,IsCreate=1 where id= @Id";
                var createParms = new SQLiteParameter[]
                {
                    new SQLiteParameter("@CreateCode",createCode),
                    new SQLiteParameter("@Id",id)
                };
                // `order` gets its number before the update runs. If the update throws, the
                // caller's object keeps the number while the row keeps a null `OrderNo` with
                // `IsCreate` 0, and the method returns false.
                order.OrderNo = createCode;
                sqliteHelper.ExecuteNonQuery(updateSql, createParms);

                return true;
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("创建条件单失败。" + ex.Message);
                return false;
            }

        }

        /// <summary>
        /// 删除条件单
        /// </summary>
        /// <param name="orderNo"></param>
        /// <returns></returns>
        public bool DelStockOrder(string orderNo)
        {
            try
            {
                // Deletes every row with this number. A number that matches nothing still returns
                // true.
                string delSql = "delete from StockOrder where OrderNo = @OrderNo";
                SQLiteParameter[] parms = new SQLiteParameter[]
                {
                    new SQLiteParameter("@OrderNo",orderNo)
                };
                sqliteHelper.ExecuteNonQuery(delSql, parms);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("删除股票条件单异常！", ex);
                return false;
            }

        }

        /// <summary>
        /// 编辑条件单
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public bool EditStockOrder(StockOrder order)
        {
            try
            {
                // Only `OrderNo` is read from `order`; no other field is changed. The row is
                // marked as having been placed, and an unknown number updates nothing and still
                // returns true.
                var updateSql = @"update StockOrder set IsOrder = 1 where OrderNo= @OrderNo";
                SQLiteParameter[] parms = new SQLiteParameter[]
{
                    new SQLiteParameter("@OrderNo",order.OrderNo),
                };
                sqliteHelper.ExecuteNonQuery(updateSql, parms);

                return true;
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("更新股票条件单异常！", ex);
                return false;
            }

        }

        /// <summary>
        /// 获得条件单列表
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public IList<StockOrder> GetStockOrders(string account)
        {
            // Returns all of the account's rows in whatever order SQLite yields them, with no
            // sorting.
            string querySql = "select * from StockOrder where Account = @Account";
            var parms = new SQLiteParameter[] {
                new SQLiteParameter("@Account",account),
            };

            // This call is outside the try, so an exception from opening the reader reaches the
            // caller instead of being logged.
            var reader = sqliteHelper.ExecuteReader(querySql, parms);
            IList<StockOrder> stockOrders = null;

            try
            {
                stockOrders = new List<StockOrder>();

                // No matching rows gives an empty list, not null.
                if (reader != null && reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // Each field is converted through its string form. A null cell becomes an
                        // empty string, and for `int.Parse` or `Convert.ToDecimal` that throws.
                        // For example, a row with a null `ConditionStockNum` ends the loop there,
                        // and the method returns the orders read before that row.
                        StockOrder order = new StockOrder()
                        {
                            StockCode = reader["StockCode"].ToString(),
                            OrderType = reader["OrderType"].ToString(),
                            OrderNo = reader["OrderNo"].ToString(),
                            BuyOrSell = reader["BuyOrSell"].ToString(),
                            Price = Convert.ToDecimal(reader["Price"].ToString()),
                            Ratio = Convert.ToDouble(reader["Ratio"].ToString()),
                            CostPrice = Convert.ToDecimal(reader["CostPrice"].ToString()),
                            StockNum = int.Parse(reader["StockNum"].ToString()),
                            IsCreate = Convert.ToBoolean(reader["IsCreate"].ToString()),
                            IsOrder = Convert.ToBoolean(reader["IsOrder"].ToString()),
                            Level = int.Parse(reader["Level"].ToString()),
                            ConditionStockNum = int.Parse(reader["ConditionStockNum"].ToString()),
                            CreateTime = reader["CreateTime"].ToString()
                        };

                        stockOrders.Add(order);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("条件单查询失败", ex);
            }
            finally
            {
                // Disposed in `finally` so the reader's handle is released even when a conversion
                // fails partway.
                if (reader != null) reader.Dispose();
            }

            return stockOrders;
        }


        /// <summary>
        /// 保存交易错误提示信息
        /// </summary>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        public bool AddErrorMsg(ErrorMsg errorMsg)
        {
            string strSql = @"insert into ErrorMsg(Account,Symbol,OperateType,ErrorCode,Msg,CreateTime,Platform) 
                              values (@Account,@Symbol,@OperateType,@ErrorCode,@Msg,@CreateTime,@Platform)";
            try
            {
                var parms = new SQLiteParameter[]
                {
                    new SQLiteParameter("@Account",errorMsg.Account),
                    new SQLiteParameter("@Symbol",errorMsg.Symbol),
                    new SQLiteParameter("@OperateType",errorMsg.OperateType),
                    new SQLiteParameter("@ErrorCode",errorMsg.ErrorCode),
                    new SQLiteParameter("@Msg",errorMsg.Msg),
                    new SQLiteParameter("@CreateTime",DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                    new SQLiteParameter("@Platform",errorMsg.Platform)
                };

                sqliteHelper.ExecuteNonQuery(strSql, parms);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("保存交易错误提示信息失败！", ex);
                return false;
            }
        }

        /// <summary>
        /// 查询符合条件的错误提示信息
        /// </summary>
        /// <param name="account"></param>
        /// <param name="platform"></param>
        /// <param name="page"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public IList<ErrorMsg> GetErrorMsg(string account, string platform, int page, int size)
        {
            // `page` is 1-based. For page 3 with size 20, offset is 40, so rows 41 to 60 of the
            // newest-first list are returned.
            int offset = (page - 1) * size;
            // The scalar subquery repeats the same account/platform filter, so every returned row
            // carries the total match count, not the page count. A caller can derive the page
            // count from any row. An empty page carries no count at all.
            string strSql = "SELECT (select count(*) from ErrorMsg where Account = @Account and Platform = @Platform) as tatalCount," +
                "Account,Symbol,OperateType,ErrorCode,Msg,CreateTime from ErrorMsg where Account = @Account and Platform = @Platform order by CreateTime desc LIMIT @Size OFFSET @Offset";

            var parms = new SQLiteParameter[]
            {
                   new SQLiteParameter("@Account",account),
                   new SQLiteParameter("@Platform",platform),
                   new SQLiteParameter("@Size",size),
                   new SQLiteParameter("@Offset",offset),
            };

            // As in `GetStockOrders`, a failure to open the reader is not caught here.
            var reader = sqliteHelper.ExecuteReader(strSql, parms);
            IList<ErrorMsg> lstErrorMsg = null;

            try
            {
                lstErrorMsg = new List<ErrorMsg>();

                if (reader != null && reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // `Platform` is not selected, so it is not filled. `CreateTime` is parsed
                        // back from the stored text with the current culture's rules.
                        var errorMsg = new ErrorMsg()
                        {
                            TatalCount = Convert.ToInt64(reader["TatalCount"].ToString()),
                            Account = reader["Account"].ToString(),
                            Symbol = reader["Symbol"].ToString(),
                            OperateType = reader["OperateType"].ToString(),
                            Msg = reader["Msg"].ToString(),
                            CreateTime = Convert.ToDateTime(reader["CreateTime"].ToString()),
                            ErrorCode = Convert.ToInt32(reader["ErrorCode"].ToString())
                        };
                        lstErrorMsg.Add(errorMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("交易异常提示查询失败！", ex);
            }
            finally
            {
                if (reader != null) reader.Dispose();
            }

            return lstErrorMsg;
        }

        /// <summary>
        /// 插入交易品种信息
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool AddSymbols(List<SymbolInfo> list)
        {
            try
            {
                //获取现有交易品种
                var temp = GetSymbols();

                var cmdText = new List<KeyValuePair<string, SQLiteParameter[]>>();

                foreach (SymbolInfo SymbolInfo in list)
                {
                    // Symbols containing a single quote are skipped, not stored.
                    if (SymbolInfo.Symbol.Contains("'"))
                    {
                        continue;
                    }

                    // If `temp` is null because `GetSymbols` failed before building its list,
                    // `temp.Count` throws. The catch then logs the error and the method returns
                    // false without inserting anything.
                    if (temp.Count == 0 || temp.Where(p => p.Symbol.Equals(SymbolInfo.Symbol)).Count() == 0)
                    {
                        //品种不存在，添加交易品种

                        string strSql = @"insert into Symbol(Symbol, Name, Pinyin, PyInitials,Type,LastTradingDay) values (@Symbol, @Name, @Pinyin, @PyInitials,@Type,@LastTradingDay);";
                        var parms = new SQLiteParameter[]
                   {
                            new SQLiteParameter("@Symbol",SymbolInfo.Symbol),
                            new SQLiteParameter("@Name",SymbolInfo.Name),
                            new SQLiteParameter("@Pinyin",SymbolInfo.Pinyin),
                            new SQLiteParameter("@PyInitials",SymbolInfo.PyInitials),
                            new SQLiteParameter("@Type",SymbolInfo.SymbolType.Code),
                            new SQLiteParameter("@LastTradingDay",SymbolInfo.LastTradingDay)
                   };
                        cmdText.Add(new KeyValuePair<string, SQLiteParameter[]>(strSql, parms));
                    }
                }

                // All queued inserts go to the helper in one call; an empty queue is still passed.
                // Any exception from it makes the method return false.
                sqliteHelper.ExecuteNonQueryBatch(cmdText);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("获取所有交易品种错误！", ex);
                return false;
            }

        }

        /// <summary>
        /// 查询交易品种信息
        /// </summary>
        /// <returns></returns>
        public IList<SymbolInfo> GetSymbols()
        {
            // AND binds tighter than OR. Rows pass if their type is neither `10009` nor `11000`,
            // or if their type is `11000` with `LastTradingDay` on or after today in UTC.
            // `distinct` applies to the whole selected row, not just `Symbol`.
            string strSql = @"select distinct(a.Symbol) as Symbol,a.Name,a.LastTradingDay,a.Pinyin,a.PyInitials,a.Type from Symbol a where a.type<>'10009' and a.type<>'11000' or (a.Type='11000' and a.LastTradingDay>= date('now'))";
            var dataTable = new DataTable();
            IList<SymbolInfo> lstSymbolInfo = null;
            try
            {
                using (var reader = sqliteHelper.ExecuteReader(strSql))
                {
                // The list is created only once the reader is open. A failure to open it therefore
                // returns null, not an empty list.
                lstSymbolInfo = new List<SymbolInfo>();
                if (reader != null && reader.HasRows)
                {
                    while (reader.Read())
                    {
                        SymbolInfo SymbolInfo = new SymbolInfo()
                        {
                            Symbol = reader["Symbol"].ToString(),
                            Name = reader["Name"].ToString(),
                            Pinyin = reader["Pinyin"].ToString(),
                            PyInitials = reader["PyInitials"].ToString(),
                            SymbolType = SymbolDict.DictSymbolType[reader["Type"].ToString()],
                        };

                        lstSymbolInfo.Add(SymbolInfo);
                    }
                }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("获取所有交易品种错误！", ex);
            }

            return lstSymbolInfo;
        }

        /// <summary>
        /// 初始化交易品种数据
        /// 删除过期的期货证券品种
        /// </summary>
        public void InitSymbols()
        {
            // Removes rows of type `11000` whose `LastTradingDay` is null. `GetSymbols` could
            // never return them, because comparing null with `date('now')` is not true.
            string sql = $@"delete from Symbol where type='11000'  and LastTradingDay is null ";
            sqliteHelper.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 删除过期交易异常消息
        /// 只保留最近五天
        /// </summary>
        public void InitErrorMsg()
        {
            // The inner query lists the distinct calendar days present, newest first, and keeps
            // five. Every row outside those days is deleted. These are the five most recent days
            // that have messages, not the last five calendar days. For example, with rows on seven
            // distinct days, rows from the two oldest are removed.
            string sql = @"delete from ErrorMsg where strftime('%Y-%m-%d',CreateTime) not in (
                                            select CreateTime from
                                            (select distinct(strftime('%Y-%m-%d', CreateTime)) as CreateTime from ErrorMsg) order by CreateTime desc limit 5); ";
            sqliteHelper.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 删除一个月前的组合单记录
        /// </summary>
        private void InitOpenStopOrder()
        {
            // The cut-off is one calendar month before now, formatted as text. `CreateTime` is
            // compared with it as a string, so the ordering is correct only for stored values that
            // use the same leading `yyyy-MM-dd` form.
            var startDate = DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd hh:mm:ss");
            string sql = "delete  from  OpenedStopOrder where createtime<@StartDate";
            SQLiteParameter[] parms = new SQLiteParameter[]
             {
                new SQLiteParameter("@StartDate",startDate),
             };
            try
            {
                sqliteHelper.ExecuteNonQuery(sql, parms);
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("获取所有交易品种错误！", ex);
            }
        }

        /// <summary>
        /// 查询组合单最后下单记录
        /// 主要用于推送记录
        /// </summary>
        /// <returns></returns>
        public List<Model.OpenedStopOrder> QueryOpenedStopOrder(string EntrustId)
        {
            // Only rows still at `IsStopOrder` 0 are returned, newest first, at most two. A
            // deliver or cancel update changes that flag and removes a row from these results.
            string sql = "select Symbol, EntrustId, EntrustAmount,IsStopOrder,StopAmount,CreateTime,StopPrice,EntrustPrice,StopType,EntrustSide from OpenedStopOrder  where EntrustId=@EntrustId  and  IsStopOrder=0 order by createtime desc limit 2";

            var dataTable = new DataTable();
            List<Model.OpenedStopOrder> editStopOrders = new List<Model.OpenedStopOrder>();
            try
            {
                SQLiteParameter[] parms = new SQLiteParameter[]
                {
                new SQLiteParameter("@EntrustId",EntrustId),
                };
                dataTable = sqliteHelper.ExecuteQuery(sql, parms);

                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        Model.OpenedStopOrder order = new Model.OpenedStopOrder();
                        order.Symbol = dataTable.Rows[i]["Symbol"].ToString();
                        order.EntrustId = dataTable.Rows[i]["EntrustId"].ToString();
                        // Direct casts require the cells to already hold exactly `int` and
                        // `decimal`. A different stored type throws, is logged, and leaves the
                        // list with the rows added so far.
                        order.EntrustAmount = (int)dataTable.Rows[i]["EntrustAmount"];
                        order.IsStopOrder = (int)dataTable.Rows[i]["IsStopOrder"];
                        order.CreateTime = dataTable.Rows[i]["CreateTime"].ToString();
                        order.StopAmount = (int)dataTable.Rows[i]["StopAmount"];
                        order.StopPrice = (decimal)dataTable.Rows[i]["StopPrice"];
                        order.EntrustPrice = (decimal)dataTable.Rows[i]["EntrustPrice"];
                        order.StopType = dataTable.Rows[i]["StopType"].ToString();
                        order.EntrustSide = dataTable.Rows[i]["EntrustSide"].ToString();

                        editStopOrders.Add(order);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("获取所有交易品种错误！", ex);
            }

            return editStopOrders;
        }

        /// <summary>
        /// 根据条件单ID查询组合单
        /// </summary>
        /// <param name="StopId"></param>
        /// <param name="StopType"></param>
        /// <returns></returns>
        public Model.OpenedStopOrder QueryOpenedStopOrderByStopId(string StopId, string StopType)
        {
            // The self-join first finds the row with this `StopId` and `StopType` that has
            // `IsStopOrder` 1, which the deliver push sets. It then returns the newest other row
            // of the same `EntrustId` with a different `StopType`. For example, given one leg's
            // stop id and type, it yields the other leg's ids.
            string sql = @"select  b.EntrustId,b.StopId,b.StopType  from OpenedStopOrder a inner join OpenedStopOrder b on a.EntrustId = b.EntrustId
                   where a.stopid = @StopId and a.stoptype = @StopType and  a.IsStopOrder=1 and a.StopType<>b.StopType order by b.createtime desc  limit 1";
            var dataTable = new DataTable();
            Model.OpenedStopOrder order = null;
            try
            {
                SQLiteParameter[] parms = new SQLiteParameter[]
                {
                    new SQLiteParameter("@StopId",StopId),
                    new SQLiteParameter("@StopType",StopType),
                };
                dataTable = sqliteHelper.ExecuteQuery(sql, parms);

                // With `LIMIT 1` the loop runs at most once. When nothing matches, or on error,
                // the result stays null.
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    order = new Model.OpenedStopOrder();
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        order.EntrustId = dataTable.Rows[i]["EntrustId"].ToString();
                        order.StopId = dataTable.Rows[i]["StopId"].ToString();
                        order.StopType = dataTable.Rows[i]["StopType"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Singleton.Info("获取所有交易品种错误！", ex);
            }

            return order;
        }

        /// <summary>
        /// 更新OpenedStopOrder表
        /// </summary>
        /// <param name="openedStopOrder"></param>
        /// <param name="openedStopOrderType"></param>
        /// <returns></returns>
        public bool UpdateOpenedStopOrder(Model.OpenedStopOrder openedStopOrder, Model.OpenedStopOrderType openedStopOrderType)
        {
            string sql = string.Empty;
            var parms = new SQLiteParameter[1];
            // Each case fills its own SQL and parameters. Only `EntrustId`, `ConditionId`,
            // `StopId` and `StopType` are read from `openedStopOrder`, depending on the case.
            switch (openedStopOrderType)
            {

                case OpenedStopOrderType.EntrustIdUpdate:

                    // Rewrites the entrust id on every row of one condition, which may be one row
                    // per stop type.
                    sql = "update  OpenedStopOrder set EntrustId=@EntrustId where ConditionId=@ConditionId ";
                    parms = new SQLiteParameter[]
                    {
                       new SQLiteParameter("@EntrustId",openedStopOrder.EntrustId),
                       new SQLiteParameter("@ConditionId",openedStopOrder.ConditionId)
                    };
                    break;
                case OpenedStopOrderType.StopIdUpdate:

                    // Targets the single leg identified by entrust id and stop type, and fills in
                    // the `StopId` that `SaveOpenedStopOrder` leaves empty.
                    sql = "update  OpenedStopOrder set StopId=@StopId where EntrustId=@EntrustId and StopType=@StopType ";
                    parms = new SQLiteParameter[]
                    {
                        new SQLiteParameter("@StopId", openedStopOrder.StopId),
                        new SQLiteParameter("@EntrustId", openedStopOrder.EntrustId),
                        new SQLiteParameter("@StopType", openedStopOrder.StopType)
                    };
                    break;
                case OpenedStopOrderType.CancelUpdate:

                    // Marks every row of the entrust with 3. `QueryOpenedStopOrder` then no longer
                    // returns them, and the deliver update no longer touches them, since both
                    // require 0.
                    sql = "update  OpenedStopOrder set IsStopOrder=3 where EntrustId=@EntrustId ";
                    parms = new SQLiteParameter[]
                    {
                       new SQLiteParameter("@EntrustId",openedStopOrder.EntrustId),
                    };
                    break;
                default:
                    break;
            }

            try
            {
                // Errors here are swallowed without logging and only reported as false. An update
                // that matches no row still returns true.
                sqliteHelper.ExecuteNonQuery(sql, parms);
                return true;
            }
            catch (Exception ex)
            {

                return false;
            }
        }

        /// <summary>
        /// 定单推送
        /// </summary>
        /// <param name="entrustPush"></param>
        /// <returns></returns>
        public bool UpdateOpenedStopOrder(EntrustPush entrustPush)
        {
            // Rows saved with the request id in `EntrustId` get the real entrust id once the
            // entrust push arrives. Later lookups by entrust id depend on this having run.
            string sql = "update  OpenedStopOrder set EntrustId=@EntrustId where EntrustId=@RequestId ";
            var dataTable = new DataTable();
            try
            {
                SQLiteParameter[] parms = new SQLiteParameter[]
                {
                    new SQLiteParameter("@EntrustId", entrustPush.EntrustId),
                    new SQLiteParameter("@RequestId", entrustPush.RequestId)
                };
                sqliteHelper.ExecuteNonQuery(sql, parms);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 定单推送
        /// </summary>
        /// <param name="deliverPush"></param>
        /// <returns></returns>
        public bool UpdateOpenedStopOrder(DeliverPush deliverPush)
        {
            // Only rows still at 0 are changed, so a repeated deliver push changes nothing.
            // Setting `IsStopOrder` to 1 is what makes a row findable by
            // `QueryOpenedStopOrderByStopId`.
            string sql = "update  OpenedStopOrder set IsFillDeliver='1',IsStopOrder=1 where Symbol=@Symbol  and EntrustId=@EntrustId   and IsStopOrder=0";
            var dataTable = new DataTable();
            SQLiteParameter[] parms = new SQLiteParameter[]
            {
                new SQLiteParameter("@EntrustId", deliverPush.EntrustId),
                new SQLiteParameter("@Symbol", deliverPush.Symbol),
            };
            try
            {
                sqliteHelper.ExecuteNonQuery(sql, parms);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        ///保存定单信息到OpenedStopOrder
        /// </summary>
        /// <param name="openedStopOrder"></param>
        /// <returns></returns>
        public bool SaveOpenedStopOrder(Model.OpenedStopOrder openedStopOrder)
        {
            // `IsStopOrder` and `IsFillDeliver` take their default 0, so a new row is at once
            // visible to `QueryOpenedStopOrder`. `StopId` and `RequestId` stay null until later
            // updates. A repeated `ConditionId` and `StopType` pair breaks the primary key, and
            // the method returns false.
            string sql = @"insert into   OpenedStopOrder (ConditionId, EntrustId,Symbol,EntrustAmount,EntrustPrice,  StopAmount,StopPrice, EntrustSide,CreateTime,StopType)
                           values(@ConditionId, @EntrustId,@Symbol, @EntrustAmount,@EntrustPrice, @StopAmount,@StopPrice ,@EntrustSide ,@CreateTime,@StopType  )";
            var dataTable = new DataTable();
            SQLiteParameter[] parms = new SQLiteParameter[]
            {
                new SQLiteParameter("@ConditionId", openedStopOrder.ConditionId),
                new SQLiteParameter("@EntrustId", openedStopOrder.EntrustId),
                new SQLiteParameter("@Symbol", openedStopOrder.Symbol),
                new SQLiteParameter("@EntrustAmount", openedStopOrder.EntrustAmount),
                new SQLiteParameter("@EntrustPrice", openedStopOrder.EntrustPrice),
                new SQLiteParameter("@StopAmount", openedStopOrder.StopAmount),
                new SQLiteParameter("@StopPrice", openedStopOrder.StopPrice),
                new SQLiteParameter("@EntrustSide", openedStopOrder.EntrustSide),
                new SQLiteParameter("@CreateTime", openedStopOrder.CreateTime),
                new SQLiteParameter("@StopType", openedStopOrder.StopType)
            };
            try
            {
                sqliteHelper.ExecuteNonQuery(sql, parms);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Shared helper object. Every SQL call in this class goes through it, and it works only
        /// after `InitDB` has set its connection string.
        /// </summary>
        SQLiteHelper sqliteHelper = SQLiteHelper.instance;
    }
}
