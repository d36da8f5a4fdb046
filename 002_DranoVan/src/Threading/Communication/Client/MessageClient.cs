using DranoVan.Threading.Communication.Base;
using System;

namespace DranoVan.Threading.Communication.Client
{
    /// <summary>
    /// Класс, описывающий параметры коммандного события в клиенте обмена сообщений клиенте обмена сообщений
    /// </summary>
    public class MessageClientProgrammEventArg : EventArgs
    {
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="programmUID">UID процесса, вызвавший данное событие</param>
        public MessageClientProgrammEventArg(Int32 programmUID)
        {
            ProgrammUID = programmUID;
        }

        #region public members
        /// <summary>
        /// UID процесса, вызвавший данное событие
        /// </summary>
        public Int32 ProgrammUID { get; private set; }
        #endregion
    }
    /// <summary>
    /// Класс, реализующий клиенте обмена сообщений клиенте обмена сообщений с ParmView
    /// </summary>
    public class MessageClient : BasePool
    {
        #region private members
        /// <summary>
        /// Переменная, содержащая в себе идентификатор для запрашиваемого сервера
        /// </summary>
        private static String _guid = null;
        #endregion

        #region events
        /// <summary>
        /// Событие вызывающее обработчик на установку статуса занятости.
        /// </summary>
        public event EventHandler<MessageClientProgrammEventArg> ServerBusyEvent;

        /// <summary>
        /// Событие вызывающее обработчик на установку статуса свободен.
        /// </summary>
        public event EventHandler<MessageClientProgrammEventArg> ServerFreeEvent;
        #endregion

        #region public members
        /// <summary>
        /// Статус занятости сервера
        /// </summary>
        public Boolean IsServerBusy { get; set; }

        /// <summary>
        /// UID процесса, изменившего статус его занятости 
        /// </summary>
        public Int32 ProgrammUID { get; set; }

        public static String GetGUID()
        {
            // Falls back to the base pipe name before any client exists or when one was created
            // with an empty id.
            if (String.IsNullOrEmpty(_guid))
                return Constants.PipeName;
            else
                return _guid;
        }
        #endregion

        #region constructors
        /// <summary>
        /// Конструктор для класса.
        /// </summary>
        public MessageClient(String guid)
            : base(true, guid)
        {
            _isClient = true;
            // _client and _guid are static, so each new client replaces them. GetClient and
            // GetGUID report the most recently created one.
            _client = this;
            _guid = guid;
        }
        #endregion
        #region static members
        /// <summary>
        /// Переменная, содержащая в себе ссылку на клиент
        /// </summary>
        private static MessageClient _client = null;

        /// <summary>
        /// Функция, возвращающая ссылку на клиент
        /// </summary>
        /// <returns>Возвращает ссылку на клиент</returns>
        public static MessageClient GetClient()
        {
            // Null until a client has been constructed.
            return _client;
        }
        #endregion
        #region protected members
        /// <summary>
        /// Обработчик уведомления занятости сервера
        /// </summary>
        /// <param name="programmUID">UID запущенного процесса работы с Parm3.</param>
        protected override void OnServerBusy(int programmUID)
        {
            // State is updated before the event is raised, so handlers reading IsServerBusy and
            // ProgrammUID see the new values.
            IsServerBusy = true;
            ProgrammUID = programmUID;
            if (ServerBusyEvent != null)
                ServerBusyEvent(this, new MessageClientProgrammEventArg(programmUID));
        }

        /// <summary>
        /// Обработчик уведомления освобождения сервера
        /// </summary>
        /// <param name="programmUID">UID запущенного процесса работы с Parm3.</param>
        protected override void OnServerFree(int programmUID)
        {
            // Same order as OnServerBusy. ProgrammUID keeps the UID passed with the free notice,
            // so it is not cleared when the server becomes free.
            IsServerBusy = false;
            ProgrammUID = programmUID;
            if (ServerFreeEvent != null)
                ServerFreeEvent(this, new MessageClientProgrammEventArg(programmUID));
        }
        #endregion
    }
}
