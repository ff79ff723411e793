using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using System;
using System.Drawing;
using AndroidX.Core.App;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using static Android.App.StartCommandResult;

namespace telreTec
{
    // Extendo a classe "Service"
    [Service(Enabled = true, ForegroundServiceType = ForegroundService.TypeMicrophone | ForegroundService.TypeMediaPlayback)]
    public class Service : Android.App.Service
    {
        // Definindo um "Handler"
        Handler handler;
        // Definindo um "Runnable"
        Action runnable;
        // Definindo um valor "boleano" para identificar se o serviço está rodando ou parado
        bool IsStarted;
        // Definindo os delays para iniciar cada um dos serviços
        int DELAY_BETWEEN_TICKS = 5000;
        // Definindo os IDs dos serviços
        int NOTIFICATION_SERVICE_ID = 1820;
        /// <summary>
        /// Same number as NOTIFICATION_SERVICE_ID, held as text. Both channel registrations and
        /// both notification builders use this id.
        /// </summary>
        string NOTIFICATION_CHANNEL_ID = "1820";
        // Definindo os nomes dos serviços
        string NOTIFICATION_CHANNEL_NAME = "InfoRemote";

        /// <summary>
        /// The handler runs on the main looper, so the runnable executes on the UI thread. It
        /// reposts itself every DELAY_BETWEEN_TICKS ms (5000, so once every 5 s) until IsStarted is
        /// false. OnStartCommand sets the flag on this same thread before any tick can run.
        /// </summary>
        public override void OnCreate()
        {
            // Chama a função "OnCreate" da classe "base"
            base.OnCreate();

            // Adiciona a instância de "Looper" dentro de um "Handler"
            handler = new Handler(Application.MainLooper);

            // Cria um Runnable para ser adicionado dentro do "Handler"
            runnable = new Action(() =>
            {
                // Se o serviço estiver iniciado...
                if (IsStarted)
                {
                    // ... Executa uma função que está dentro do próprio aplicativo
                    functionMethod();
                    // Executa o "PostDelayed" para adicionar o item dentro do looping da thread do "Handler"
                    handler.PostDelayed(runnable, DELAY_BETWEEN_TICKS);
                }
            });
        }

        private void functionMethod()
        {
        }

        // Este método vai ser executado toda vez que o aplicativo chamar o serviço
        public override Android.App.StartCommandResult OnStartCommand(Android.Content.Intent? intent, [GeneratedEnum] Android.App.StartCommandFlags flags, int startId)
        {
            // Se o serviço não estiver sendo executado ...

            if (!IsStarted)
            {
                // ... Inicia as notificações do sistema

                // Se a versão do android for 8.0 ou superior ...
                // ... Chama o Channel para fazer o disparo das notificações para android 8.0 acima
                if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    // The channel is first created under NOTIFICATION_CHANNEL_NAME. A later
                    // registration with the same id can only rename it; its importance and sound
                    // stay as set here.
                    CreateNotificationChannel();
                }

                // Chama o método para realizar as notificações na Barra de notificação do Android para Android Oreo e Android Pie
                DispatchNotification_RegisterService();

                // Executa o "PostDelayed" para adicionar o item dentro do looping da thread do "Handler"
                handler.PostDelayed(runnable, DELAY_BETWEEN_TICKS);
                // Serviço iniciado
                IsStarted = true;
            }
            // Retorna o "START_STICKY", que faz com que o serviço fique em execução e recíproco aos disparos das tasks
            return StartCommandResult.Sticky;
        }

        /// <summary>
        /// Removing the pending callback ends the tick loop. Clearing IsStarted also stops any
        /// later tick from reposting.
        /// </summary>
        public override void OnDestroy()
        {
            // Finaliza o "Handler"
            handler.RemoveCallbacks(runnable);
            // Cancela as notificações
            (this.GetSystemService(Context.NotificationService) as NotificationManager).Cancel(NOTIFICATION_SERVICE_ID);
            // Serviço parado
            IsStarted = false;

            // Finaliza os serviços

            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                // Finaliza os serviços caso seja a versão 24 do android ou superior
                StopForeground(StopForegroundFlags.Remove);
            }
            else
            {
                // Finaliza os serviços caso seja anterior à versão 24 do android
                StopForeground(true);
            }
            // Para o serviço
            StopSelf();
            // Chama a função "OnDestroy" da classe "base"
            base.OnDestroy();
        }

        /// <summary>
        /// The service is started, not bound, so binding returns null.
        /// </summary>
        public override IBinder OnBind(Android.Content.Intent? intent)
        {
            return null;
        }

        private void DispatchNotification_RegisterService()
        {
            // With SingleTop, tapping the notification reuses a MainActivity already at the top of
            // the task instead of stacking a new one.
            Intent resultIntent = new Intent(this.ApplicationContext, typeof(MainActivity));
            resultIntent.SetFlags(ActivityFlags.SingleTop);
            // Request code is NOTIFICATION_SERVICE_ID (1820). From Android 12 (API 31) a
            // PendingIntent must declare its mutability, which is what Immutable does here.
            var pendingIntent = Android.App.PendingIntent.GetActivity(this.ApplicationContext, NOTIFICATION_SERVICE_ID, resultIntent, PendingIntentFlags.Immutable);


            // Chamada das notificações ao menu de navegação
            //     Services = Adicionado na notificação inicial da aplicação 
            NotificationManager notificationManager = this.GetSystemService(Context.NotificationService) as NotificationManager;

            // The check is strictly above Oreo. API 26 itself takes the else branch and relies on
            // the channel from CreateNotificationChannel.
            if (Android.OS.Build.VERSION.SdkInt > BuildVersionCodes.O)
            {
                // Create a notification channel for Android 8.0 and above

                NotificationChannel notificationChannel = new NotificationChannel(
                    NOTIFICATION_CHANNEL_ID,
                    GetString(Resource.String.default_notification_channel_name),
                    NotificationImportance.Max)
                {
                    LightColor = (int)Android.Graphics.Color.Green,
                    LockscreenVisibility = NotificationVisibility.Public
                };
                // Registers the same channel id again with the string-resource name. This renames
                // the existing channel rather than adding a second one.
                notificationManager.CreateNotificationChannel(notificationChannel);

                //Cria a notificação
                Notification notification = new NotificationCompat.Builder(this, NOTIFICATION_CHANNEL_ID)
                   .SetAutoCancel(false)   // Cancelar a miníatura da notificação [false-visualizar contínuo] [true-cancelar ao clicar em cima da notificação]
                   .SetOngoing(true)    // Travar a miníatura da notificação [true-notificação ativa] [false-remover miníatura da notificação]
                   .SetSmallIcon(Resource.Drawable.icon)    // Icon ao lado da notificação
                   .SetLargeIcon(BitmapFactory.DecodeResource(Resources, Resource.Drawable.eldelor_padrao))    // Icon da Logo ao compollar a notificação
                   .SetSound(null)  // Som da notificação
                   .SetContentTitle("InfoRemote")
                   .SetContentText("O sistema está sendo executado.")
                   .SetContentIntent(pendingIntent)     // Ação ao clicar na notificação
                   .SetColor(new System.Drawing.Color().ToArgb())
                   .Build();

                // Only API 34 and above pass the foreground types explicitly. These types must be
                // covered by ForegroundServiceType on the Service attribute.
                if (Android.OS.Build.VERSION.SdkInt > BuildVersionCodes.Tiramisu)
                {
                    StartForeground(NOTIFICATION_SERVICE_ID, notification, ForegroundService.TypeMicrophone | ForegroundService.TypeMediaPlayback);
                }
                else
                {
                    StartForeground(NOTIFICATION_SERVICE_ID, notification);
                }
            }
            else
            {
                ////Cria a notificação para interação de Serviços nas versões anteriores
                Notification notification = new NotificationCompat.Builder(this, NOTIFICATION_CHANNEL_ID)
                    .SetAutoCancel(false)   // Cancelar a miníatura da notificação [false-visualizar contínuo] [true-cancelar ao clicar em cima da notificação]
                    .SetOngoing(true)    // Travar a miníatura da notificação [true-notificação ativa] [false-remover miníatura da notificação]
                    .SetSmallIcon(Resource.Drawable.icon)    // Icon ao lado da notificação
                    .SetDefaults((int)NotificationDefaults.All) // Notificação tem permissão para fazer todas as propriedades
                    .SetLargeIcon(BitmapFactory.DecodeResource(Resources, Resource.Drawable.eldelor_padrao))    // Icon da Logo ao compollar a notificação
                    .SetSound(null)  // Som da notificação
                    .SetContentTitle("InfoRemote")
                    .SetContentText("O sistema está sendo executado.")
                    .SetContentIntent(pendingIntent) // Ação ao clicar na notificação
                    .SetPriority(NotificationCompat.PriorityMax) // Prioridade máxima
                    .Build();

                // SetDefaults and PriorityMax take effect only where channels do not exist. On API
                // 26 the channel's own settings govern the notification.
                StartForeground(NOTIFICATION_SERVICE_ID, notification);
            }
        }

        // Criar um "Channel" para as notificações do android 8.0 ou superiores
        private void CreateNotificationChannel()
        {
            // Cria o channel com uma determinada prioridade
            var channel = new NotificationChannel(NOTIFICATION_CHANNEL_ID, NOTIFICATION_CHANNEL_NAME, NotificationImportance.Max)
            {
                LockscreenVisibility = NotificationVisibility.Public //Abilita a visibilidade da notificação na tela de bloqueio
            };

            channel.EnableLights(true); //Ativa o LED da notificação
            channel.EnableVibration(false); // Ativar vibração de notificação
            // A null sound keeps the channel silent. Once the channel exists, its sound and
            // vibration change only through user settings or by deleting the channel.
            channel.SetSound(null, null); //Som de notificação

            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
    }
}
