/*
 * Runs SQL text against a MySQL database through static helpers that share one set of connection
 * parameters. Defaults come from the static constructor, and ustawParametry replaces all four at
 * once. Each query method copies the parameters at its start, so a change applies only to calls
 * made after it. Every public method builds a connection string, opens a new connection, puts a
 * USE statement for the configured database before the query, runs it and closes the connection.
 * Opening happens outside the try blocks, so connection errors reach the caller, while query
 * errors give null in three methods and are rethrown in Wykonaj.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;

namespace Logic
{
    internal class Baza
    {

        /// <summary>
        /// These four static fields are the only connection state; every method reads them, and
        /// none keeps a connection open between calls.
        /// </summary>
        static string adresBazyDanych;
        static string nazwaBazyDanych;
        static string loginDoBazyDanych;
        static string hasloDoBazyDanych;

        static Baza()
        {
            adresBazyDanych = "203.0.113.10";
            nazwaBazyDanych = "firmy";
            loginDoBazyDanych = "user";
            hasloDoBazyDanych = "PASSWORD_PLACEHOLDER";
        }

        /// <summary>
        /// Overwrites all four parameters with no checks; budujPolaczenie later turns null values
        /// into empty strings.
        /// </summary>
        public static void ustawParametry(string aadresBazyDanych, string anazwaBazyDanych, string aloginDoBazyDanych, string ahasloDoBazyDanych)
        {
            adresBazyDanych = aadresBazyDanych;
            nazwaBazyDanych = anazwaBazyDanych;
            loginDoBazyDanych = aloginDoBazyDanych;
            hasloDoBazyDanych = ahasloDoBazyDanych;
        }

        private static string budujPolaczenie(string serwer, string nazwaBazydanych, string login, string haslo)
        {
            MySqlConnectionStringBuilder budowniczy = new MySqlConnectionStringBuilder();
            // Null parameters become empty strings so the builder never receives null; the
            // character set is fixed to utf8 for every connection.
            budowniczy.Server = serwer ?? "";
            budowniczy.Database = nazwaBazydanych ?? "";
            budowniczy.UserID = login ?? "";
            budowniczy.Password = haslo ?? "";
            budowniczy.CharacterSet = "utf8";
            return budowniczy.ConnectionString;
        }

        private static string poleceniePrzelaczBaze(string nazwaBazydanych)
        {
            // Backticks inside the name are doubled so it stays one quoted identifier, e.g. a`b
            // gives USE `a``b`; and null gives USE ``;.
            return "USE `" + (nazwaBazydanych ?? "").Replace("`", "``") + "`;";
        }

        public static DataTable Select(string zapytanie)
        {
            MySqlConnection polaczenie;
            MySqlDataReader odczyt;

            string serwer = adresBazyDanych;
            string nazwaBazydanych = nazwaBazyDanych;
            string login = loginDoBazyDanych;
            string haslo = hasloDoBazyDanych;

            polaczenie = new MySqlConnection();
            polaczenie.ConnectionString = budujPolaczenie(serwer, nazwaBazydanych, login, haslo);
            polaczenie.Open();

            string baza = poleceniePrzelaczBaze(nazwaBazydanych);
            // The USE statement and the caller's text are sent as one command, so the query runs
            // in the configured database.
            string zap = baza + zapytanie;

            MySqlCommand polecenie = new MySqlCommand(zap, polaczenie);

            DataTable result = new DataTable();

            try
            {
                odczyt = polecenie.ExecuteReader();
                // Columns are created from the reader's field names, in field order, before Load
                // fills in the rows.
                result.Columns.Clear();
                for (int licznik = 0; licznik < odczyt.FieldCount; licznik++)
                {
                    result.Columns.Add(odczyt.GetName(licznik));
                }

                result.Load(odczyt);
                odczyt.Close();
            }
            catch (Exception)
            {
                polaczenie.Close();
                // Null here means the query failed, which is different from an empty table for a
                // query that matched no rows.
                return null;
            }

            polaczenie.Close();

            return result;
        }

        public static string SelectString(string zapytanie)
        {
            MySqlConnection polaczenie;
            MySqlDataReader odczyt;

            string serwer = adresBazyDanych;
            string nazwaBazydanych = nazwaBazyDanych;
            string login = loginDoBazyDanych;
            string haslo = hasloDoBazyDanych;

            polaczenie = new MySqlConnection();
            polaczenie.ConnectionString = budujPolaczenie(serwer, nazwaBazydanych, login, haslo);
            polaczenie.Open();

            string baza = poleceniePrzelaczBaze(nazwaBazydanych);
            string zap = baza + zapytanie;

            MySqlCommand polecenie = new MySqlCommand(zap, polaczenie);

            string result = "";

            try
            {
                odczyt = polecenie.ExecuteReader();
                // Each row overwrites result, so the value is the first column of the last row:
                // rows 5 then 7 give "7". With no rows the result stays an empty string, and a
                // failure gives null.
                while (odczyt.Read())
                {
                    result = odczyt[0].ToString();
                }
                odczyt.Close();
            }
            catch (Exception)
            {
                polaczenie.Close();
                return null;
            }

            polaczenie.Close();

            return result;
        }
        public static void Wykonaj(string zapytanie)
        {
            MySqlConnection polaczenie;

            string serwer = adresBazyDanych;
            string nazwaBazydanych = nazwaBazyDanych;
            string login = loginDoBazyDanych;
            string haslo = hasloDoBazyDanych;

            polaczenie = new MySqlConnection();
            polaczenie.ConnectionString = budujPolaczenie(serwer, nazwaBazydanych, login, haslo);
            polaczenie.Open();

            string baza = poleceniePrzelaczBaze(nazwaBazydanych);
            string zap = baza + zapytanie;

            MySqlCommand polecenie = new MySqlCommand(zap, polaczenie);

            try
            {
                polecenie.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // The connection is closed before the exception is rethrown unchanged to the
                // caller.
                polaczenie.Close();
                throw;
            }

            polaczenie.Close();
        }

        public static string Dodaj(string zapytanie)
        {
            MySqlConnection polaczenie;

            string serwer = adresBazyDanych;
            string nazwaBazydanych = nazwaBazyDanych;
            string login = loginDoBazyDanych;
            string haslo = hasloDoBazyDanych;

            polaczenie = new MySqlConnection();
            polaczenie.ConnectionString = budujPolaczenie(serwer, nazwaBazydanych, login, haslo);
            polaczenie.Open();

            string baza = poleceniePrzelaczBaze(nazwaBazydanych);
            string zap = baza + zapytanie;

            MySqlCommand polecenie = new MySqlCommand(zap, polaczenie);

            try
            {
                polecenie.ExecuteNonQuery();
            }
            catch (Exception)
            {
                polaczenie.Close();
                return null;
            }

            polaczenie.Close();
            // LastInsertedId is read from this command after it ran on this connection; a failed
            // statement returns null instead.
            return polecenie.LastInsertedId.ToString();
        }
    }

}
