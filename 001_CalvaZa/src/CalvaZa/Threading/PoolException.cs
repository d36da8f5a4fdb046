/*
 * An exception that carries an optional enum command, an integer result code and a title. Its
 * serialization support writes those three values alongside the base exception state and reads
 * them back.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace CalvaZa.Threading
{
 [Serializable]
 public class PoolException : Exception
 {
   private readonly Enum _command;
   /// <summary>
   /// This stays -1 for every constructor that takes only a message or a format, so -1 marks an
   /// exception with no command result.
   /// </summary>
   private readonly int _result_code = -1;
   /// <summary>
   /// This starts empty, but the message-only and command-only constructors overwrite it with null.
   /// </summary>
   protected readonly string _exception_title = "";
   public PoolException()
   {

   }
   public PoolException(String message)
     : this(message, (string)null)
   {

   }
   public PoolException(String message, string title)
       : base(message)
   {
     _exception_title = title;
   }
   public PoolException(string format, params object[] args)
     : base(string.Format(format, args))
   {

   }
   protected PoolException(SerializationInfo info, StreamingContext context)
      : base(info, context)
   {
     if (info == null)
       return;
     // These keys must match the ones written in GetObjectData.
     _result_code = info.GetInt32("ResultCode");
     _command = (Enum)info.GetValue("Command", typeof(Enum));
     _exception_title = info.GetString("Title");
   }
   public PoolException(Enum command, int result_code)
     : this(command, result_code, null)
   {

   }
   /// <summary>
   /// The base exception gets no message here, so Message holds the default text.
   /// </summary>
   public PoolException(Enum command, int result_code, string title)
   {
     _command = command;
     _result_code = result_code;
     _exception_title = title;
   }
   public int ResultCode { get { return _result_code; } }
   public Enum CommandEnum { get { return _command; } }
   public string ExceptionTitle { get { return _exception_title; } }
   [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
   public override void GetObjectData(SerializationInfo info, StreamingContext context)
   {
     if (info == null)
       throw new ArgumentNullException("info");
     info.AddValue("ResultCode", _result_code);
     info.AddValue("Command", _command);
     info.AddValue("Title", _exception_title);
     base.GetObjectData(info, context);
   }
 }
}
