using System;
using System.Data;
using System.Data.SqlClient;

namespace BRIRATOR.IntraSeek.Installer
{
  /// <summary>
  /// How the database user signs in to SQL Server.
  /// </summary>
  public enum AuthenticationType
  {
    WindowsAuthentication,
    SqlServerAuthentication
  }

  /// <summary>
  /// The SQL Server to install into or uninstall from.
  /// </summary>
  public class DatabaseInstallerParameters
  {
    /// <summary>
    /// Connection string of the setup login (an administrator of the server).
    /// </summary>
    public string Connection = string.Empty;
  }

  /// <summary>
  /// The user the application signs in to its database with.
  /// </summary>
  public class DatabaseUserParameters
  {
    public string Connection = string.Empty;
    public string Username = string.Empty;
    public string Password = string.Empty;
    public AuthenticationType AuthenticationType = AuthenticationType.WindowsAuthentication;
  }

  /// <summary>
  /// Runs the installer's database steps on one connection to the setup server.
  /// </summary>
  public class DatabaseHelper : IDisposable
  {
    private SqlConnection connection;

    public DatabaseHelper(DatabaseInstallerParameters parameters)
    {
      connection = new SqlConnection(parameters.Connection);
    }

    private void Execute(string procedure, params object[] parameters)
    {
      if (connection.State != ConnectionState.Open)
        connection.Open();
      using (SqlCommand command = new SqlCommand(procedure, connection))
      {
        command.CommandType = CommandType.StoredProcedure;
        for (int i = 0; i < parameters.Length; i += 2)
          command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
        command.ExecuteNonQuery();
      }
    }

    public void AttachDatabase(string database, string mdf, string ldf)
    {
      Execute("sp_attach_db", "@dbname", database, "@filename1", mdf, "@filename2", ldf);
    }

    /// <summary>
    /// Grants a Windows login or adds a SQL Server login, then makes it a user and db_owner of the database.
    /// </summary>
    public void AddAccessUser(string database, AuthenticationType authenticationType, string username, string password)
    {
      if (authenticationType == AuthenticationType.WindowsAuthentication)
        Execute("sp_grantlogin", "@loginame", username);
      else
        Execute("sp_addlogin", "@loginame", username, "@passwd", password, "@defdb", database);

      connection.ChangeDatabase(database);
      Execute("sp_grantdbaccess", "@loginame", username);
      Execute("sp_addrolemember", "@rolename", "db_owner", "@membername", username);
    }

    public void DetachDatabase(string database)
    {
      Execute("sp_detach_db", "@dbname", database);
    }

    /// <summary>
    /// The setup connection's server with the given database and the user's credentials.
    /// </summary>
    public string BuildConnectionString(DatabaseUserParameters parameters, string database)
    {
      SqlConnectionStringBuilder setup = new SqlConnectionStringBuilder(parameters.Connection);
      SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
      builder.DataSource = setup.DataSource;
      builder.InitialCatalog = database;
      if (parameters.AuthenticationType == AuthenticationType.WindowsAuthentication)
        builder.IntegratedSecurity = true;
      else
      {
        builder.UserID = parameters.Username;
        builder.Password = parameters.Password;
      }
      return builder.ConnectionString;
    }

    public void Dispose()
    {
      if (connection != null)
        connection.Dispose();
      connection = null;
    }
  }
}
