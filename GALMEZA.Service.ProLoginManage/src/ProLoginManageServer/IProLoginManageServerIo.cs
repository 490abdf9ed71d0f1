/*
 * Declares the one event the server io raises to forward responses.
 */
using System;

namespace GALMEZA.Service.ProLoginManage.ProLoginManageServer
{
    public interface IProLoginManageServerIo
    {
        event EventHandler proLoginManageResponseEvent;
    }
}
