using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

using SQLite;
using PRIBETRO.App.Natives;
using PRIBETRO.App.Models.OfflinePIN;
using System.IO;
using PRIBETRO.App.Tables;

namespace PRIBETRO.App.Code
{
    /// <summary>
    /// Wraps one SQLite-net connection to a database file in the directory supplied by the
    /// platform's ISqLiteParameters service. The static helpers below each open their own instance
    /// on the default file.
    /// </summary>
    class SqLiteManager
    {
        /// <summary>
        /// Public so the static helpers can run CreateTable and Query directly on it.
        /// </summary>
        public SQLiteConnection _Connection;

        /// <summary>
        /// Dates are stored as ticks, so every connection to the same file must use the same
        /// setting or stored DateTime values read back differently.
        /// </summary>
        public SqLiteManager(string databaseName)
        {
            // instance of injected dependency for sqlite database connection
            ISqLiteParameters iSqLiteParameters = DependencyService.Get<ISqLiteParameters>();

            // create the database connection
            _Connection = new SQLiteConnection(Path.Combine(iSqLiteParameters.Directory, databaseName), storeDateTimeAsTicks: true);
        }

        /// <summary>
        /// Same as the named constructor but always opens "FB_Database.db3", the file the static
        /// helpers use.
        /// </summary>
        public SqLiteManager()
        {
            // instance of injected dependency for sqlite database connection
            ISqLiteParameters iSqLiteParameters = DependencyService.Get<ISqLiteParameters>();

            // create the database connection
            _Connection = new SQLiteConnection(Path.Combine(iSqLiteParameters.Directory, "FB_Database.db3"), storeDateTimeAsTicks: true);
        }

        /// <summary>
        /// Insert Object in Database.
        /// <param name="row">Object for insert into DataBase</param>
        /// </summary>
        public int Insert<T>(T row)
        {
            // check if this table exists in the current database
            if (!this.TableExists<T>(typeof(T).Name))
            {
                // table does NOT exist so lets create it now
                _Connection.CreateTable<T>();
            }

            return _Connection.Insert(row);
        }

        /// <summary>
        /// Check if Object Table exists in the current database.
        /// <param name="table">Object to check if table exist</param>
        /// </summary>
        private bool TableExists<T>(T table)
        {
            // get the database table information
            TableMapping mapping = new TableMapping(typeof(T));

            // execute a dummy parameter array
            object[] parameters = new object[0];

            // get a list of all the tables in the current database
            List<object> Results = _Connection.Query(mapping, "SELECT * FROM sqlite_master WHERE type = 'table' AND name = '" + typeof(T).ToString() + "'", parameters);

            // count of the result for the table exists, should only be 1 item which is the table itself
            int intCount = Results.Count;

            // check for at least 1 table
            if (intCount == 0)
            {
                // the table does not exist
                return false;
            }

            // More than one matching row in sqlite_master is reported as false, the same as no
            // table.
            if (intCount == 1)
            {
                // we have one record
                return true;
            }

            // we have a bigger problem
            return false;
        }

        /// <summary>
        /// Check if the UserInfo table exists in the current database.
        /// </summary>
        public bool TableExists<T>()
        {
            // get the database table information
            TableMapping mapping = new TableMapping(typeof(T));

            // execute a dummy parameter array
            object[] parameters = new object[0];

            // get a list of all the tables in the current database
            List<object> Results = _Connection.Query(mapping, "SELECT * FROM sqlite_master WHERE type = 'table' AND tbl_name = 'UserInfo'", parameters);

            // count of the result for the table exists, should only be 1 item which is the table itself
            int intCount = Results.Count;

            // check for at least 1 table
            if (intCount == 0)
            {
                // the table does not exist
                return false;
            }

            // This overload ignores T and always looks up the table named UserInfo.
            if (intCount == 1)
            {
                // we have one record
                return true;
            }

            // we have a bigger problem
            return false;
        }


        /// <summary>
        /// Check if Object Table exists in the current database.
        /// <param name="tableName">Digit the name for the table you want to check if exist</param>
        /// </summary>
        public bool TableExists<T>(string tableName)
        {
            // get the database table information
            TableMapping mapping = new TableMapping(typeof(T));

            // parameter array holding the table name
            object[] parameters = new object[] { tableName };

            // get a list of all the tables in the current database
            List<object> Results = _Connection.Query(mapping, "SELECT * FROM sqlite_master WHERE type = 'table' AND tbl_name = ?", parameters);

            // count of the result for the table exists, should only be 1 item which is the table itself
            int intCount = Results.Count;

            // check for at least 1 table
            if (intCount == 0)
            {
                // the table does not exist
                return false;
            }

            // The name is passed as a query parameter, so any caller-supplied string is matched
            // literally.
            if (intCount == 1)
            {
                // we have one record
                return true;
            }

            // we have a bigger problem
            return false;
        }

        /// <summary>
        /// Select conresponding object for an id.
        /// <param name="id">Row ID</param>
        /// <param name="database">Object database</param>
        /// </summary>
        public SqLiteObject SelectByKey<T>(int id, T database)
        {
            // Takes the branch only when the table check passes. Otherwise a failed SqLiteObject
            // is returned instead of querying.
            if (TableExists<T>(typeof(T).Name))
            {
                var Type = new SQLite.TableMapping(typeof(T));
                // Get looks the row up by primary key, so a row with this id is expected to exist.
                var message = _Connection.Get(id, Type);
                return new SqLiteObject()
                {
                    Success = true,
                    Message = "Sucesso na consulta",
                    Object = message
                };
            }
            else
            {
                return new SqLiteObject()
                {
                    Success = false,
                    Message = "Database não encontrada",
                    Object = default(T)
                };
            }
        }

        /// <summary>
        /// Close database conection.
        /// </summary>
        public void Close()
        {
            // Dispose runs first and Close second. Nothing should use _Connection after this call.
            _Connection.Dispose();
            _Connection.Close();
        }

        #region NewMethods
        /// <summary>
        /// Insert UserInfo in database, if the name didnt registered yet.
        /// </summary>
        public static void RegisterFirstTimeLogin(string name, string phoneNumber, string taxNumber)
        {
            // Opens the default database file and creates UserInfo on first use.
            SqLiteManager DBManager = new SqLiteManager();
            if (!DBManager.TableExists<UserInfo>())
            {
            // table does NOT exist so lets create it now
            DBManager._Connection.CreateTable<UserInfo>();
            }

            // Any existing row ends the call, so at most one user is ever stored and later logins
            // never replace it, whatever the name.
            var SelectQueryUserInfo = DBManager._Connection.Query<UserInfo>("SELECT * FROM UserInfo");
            if (SelectQueryUserInfo != null && SelectQueryUserInfo.Count > 0)
            {
                return;
            }

            // Reached only when the table is empty, so this name check finds nothing on that path.
            var SelectQuery = DBManager._Connection.Query<UserInfo>("SELECT * FROM UserInfo where Name = ?", name);
            if (SelectQuery == null || SelectQuery.Count == 0)
            {
                var UserInfoObject = new UserInfo() { Name = name, PhoneNumber = phoneNumber, TaxNumber = taxNumber };
                DBManager.Insert<UserInfo>(UserInfoObject);
            }
        }

        /// <summary>
        /// Insert UserAuthorization in database, if the Social Security didnt registered yet.
        /// </summary>
        internal static void RegisterUserAuthorization(string socialSecurity, string deviceName, string authCode, string currentVersion, Version versionNumber)
        {
            SqLiteManager DBManager = new SqLiteManager();
            // The existence check uses the class name "UserAuthorization" as the table name.
            if (!DBManager.TableExists<UserAuthorization>(typeof(UserAuthorization).Name))
            {
                // table does NOT exist so lets create it now
                DBManager._Connection.CreateTable<UserAuthorization>();
            }

            // One record per SocialSecurity. An existing record is left as it is, and new device,
            // code or version values are dropped.
            var SelectQuery = DBManager._Connection.Query<UserAuthorization>("SELECT * FROM UserAuthorization where SocialSecurity = ?", socialSecurity);
            if (SelectQuery == null || SelectQuery.Count == 0)
            {
                // Only the Build part of versionNumber is kept, e.g. 1.2.345 is stored as "345". A
                // null versionNumber throws here.
                var UserInfoObject = new UserAuthorization() { SocialSecurity = socialSecurity, DeviceName = deviceName, AuthCode = authCode, AppVersion = currentVersion, DeviceVersion = versionNumber.Build.ToString() };
                DBManager.Insert<UserAuthorization>(UserInfoObject);
            }
        }

        /// <summary>
        /// Retrieve UserAuthorization from database, if the Social Security has registered yet.
        /// </summary>
        internal static UserAuthorization GetUserAuthorization(string socialSecurity)
        {
            SqLiteManager DBManager = new SqLiteManager();
            if (!DBManager.TableExists<UserAuthorization>(typeof(UserAuthorization).Name))
            {
                // table does NOT exist so lets create it now
                DBManager._Connection.CreateTable<UserAuthorization>();
            }

            var SelectQuery = DBManager._Connection.Query<UserAuthorization>("SELECT * FROM UserAuthorization where SocialSecurity = ?", socialSecurity);

            // Returns null when nothing matches. SingleOrDefault throws if more than one row has
            // this SocialSecurity.
            return SelectQuery.SingleOrDefault();
        }
        #endregion
    }
}
