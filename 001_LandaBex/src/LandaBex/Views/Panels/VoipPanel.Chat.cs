/*
 * Lets the user attach any file to the open private chat. The chosen file is registered with
 * P2PFileSenderHelper, which returns a transfer id, name and size. It is shown at once as a
 * pending outgoing message, kept in memory and saved to disk, then offered to the peer through
 * window.p2pSendFileRequest. From then on the handlers in the receive part track it by transfer
 * id.
 */
using LandaBex.Helpers.p2p;
using LandaBex.Helpers.Voip;
using LandaBex.Models.ChatMessages;
using LandaBex.Models.Voip;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Win32;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI;
using WinRT.Interop;

namespace LandaBex.Views.Panels;

public sealed partial class VoipPanel
{
    private async void BTN_AttachFile_Click(object sender, RoutedEventArgs e)
    {
        //=====================================================
        // Abrir selector para elegir cualquier archivo
        //=====================================================
        var picker = new FileOpenPicker();
        // Desktop WinUI pickers must be tied to the owning window handle before they can be shown.
        // The "*" filter allows any file type.
        var hwnd = WindowNative.GetWindowHandle(App.MainAppWindow);
        InitializeWithWindow.Initialize(picker, hwnd);
        picker.FileTypeFilter.Add("*");

        StorageFile selectedFile = await picker.PickSingleFileAsync();
        // A closed or cancelled picker returns null, and nothing is registered.
        if (selectedFile == null) return;

        //=====================================================
        // Registrar archivo en P2PFileSenderHelper
        //=====================================================
        string currentPasscode = _destinatarioPrivado;
        // The recipient is read before the await, so switching chats while the file registers does
        // not move the file to another thread. The passcode is used as a dictionary key, so a
        // private chat must be open; a null key would throw.
        var (transferId, fileName, size) = await P2PFileSenderHelper.RegisterFileAsync(selectedFile);

        //=====================================================
        // Crear item local
        // IMPORTANTE:
        // false = lo envía el usuario actual
        //=====================================================
        var fileItem = new ChatMessageFileItemModel
        {
            FileName = fileName,
            TotalBytes = size,
            CurrentBytes = 0,
            Estado = "Pendiente",
            ShowProgress = true,
            TransferId = transferId,
            IsIncoming = false,
            IsAccepted = true,
            SavedPath = null,
            CanCancel = true,
            CanOpenActions = false
        };

        // The item is created as outgoing and already accepted on this side, with cancel enabled.
        // A later chatFileAccept from the peer switches it to sending.
        var chatMessage = new ChatMessageModel
        {
            AuthorGamertag = WinIU3_Dalletro_Launcher.Services.Info.Session.Usuario?.Gamertag,
            CreatedAt = DateTimeOffset.Now,
            IsRead = true,
            Items = new List<ChatMessageItemModel>
            {
                fileItem
            }
        };

        //=====================================================
        // Guardar mapping transferId -> item
        //=====================================================
        RegistrarTransferenciaArchivo(transferId, currentPasscode, fileItem);

        //=====================================================
        // Guardar cache del emisor
        //=====================================================
        GuardarMensajeEnCache(currentPasscode, chatMessage);

        //=====================================================
        // Refrescar ItemsSource si sigue activo
        //=====================================================
        ActualizarChatSiActivo(currentPasscode);

        // The offer is sent last, after the message is cached, shown and saved. The strings are
        // serialized into JavaScript string literals, and the size is passed as a plain number.
        GuardarChatPrivadoEnDisco(currentPasscode);

        //=====================================================
        // Pedir al WebView que reenvíe el archivo activo
        //=====================================================
        await LiveKitWebView.ExecuteScriptAsync($@"
        window.p2pSendFileRequest({JsonSerializer.Serialize(currentPasscode)}, {JsonSerializer.Serialize(transferId)}, {JsonSerializer.Serialize(fileName)}, {size});
    ");
    }
}
