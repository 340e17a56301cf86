/*
 * Scores an echoic target: five seek bars rate rhythm, tone, speed, volume and an anecdotal
 * quality, an optional microphone recording captures the response, and Save bundles both into a
 * RecordEchoic command handed to the teaching service. Each bar has positions 0 to 3 that
 * ToEchoicScore maps to no score, 0, 0.5 or 1, and SliderChanged mirrors the user's choice in the
 * matching label. StartRecording and StopRecording manage one MediaRecorder writing an m4a file in
 * the personal folder, and OnPause stops it. On view creation the microphone permission is
 * requested if it is not yet granted, and a TargetDataFragment is embedded to show the prompt
 * delay and previous trial.
 */
using System;
using System.IO;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
    public class TargetEchoicFragment : BaseTargetFragment
    {
        #region Member Fields

        /// <summary>
        /// Set only when a recording starts; until then it is null, which SaveRecording treats as
        /// no audio.
        /// </summary>
        string audioFilePath;
        TextView anecedotal;
        SeekBar anecedotalSeekBar;
        /// <summary>
        /// True when the device reports a microphone; when false the record controls stay hidden
        /// and StartRecording does nothing.
        /// </summary>
        bool mircrophoneAvailable;
        Button recordButton;
        /// <summary>
        /// Non-null only while a recording is being set up or running; StopRecording releases it
        /// and sets it back to null.
        /// </summary>
        MediaRecorder recorder;
        TextView rythm;
        SeekBar rythmSeekBar;
        Button saveButton;
        TextView speed;
        SeekBar speedSeekBar;
        Button stopButton;
        TextView tone;
        SeekBar toneSeekBar;
        TextView volume;
        SeekBar volumeSeekBar;
        /// <summary>
        /// A new GUID-based name is chosen on each OnViewCreated, so a re-created view records into
        /// a new file instead of the old one.
        /// </summary>
        String fileName;
        string tmpdir;

        /// <summary>
        /// Request code sent with the microphone permission request so that its result can be
        /// matched to it.
        /// </summary>
        private int REQUEST_MICROPHONE = 231;
        #endregion

        #region Lifecycle

        public TargetEchoicFragment()
        {
        }

        // Needed for Xamarin.Android to correctly activate the C# object from its corresponding Java instance.
        public TargetEchoicFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Each bar runs from 0 to 3, one step per ToEchoicScore case, and starts at 0, which
            // scores as not applicable.
            int min = 0;
            int max = 3;


            // Create a string that will hold the name of the
            // stored audio file.
            fileName = $"{Guid.NewGuid()}.m4a";
            tmpdir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            mircrophoneAvailable = MainApplication.Instance.HasFeature(Android.Content.PM.PackageManager.FeatureMicrophone);
            rythmSeekBar.Progress = min;
            rythmSeekBar.Max = max;
            toneSeekBar.Progress = min;
            toneSeekBar.Max = max;
            speedSeekBar.Progress = min;
            speedSeekBar.Max = max;
            volumeSeekBar.Progress = min;
            volumeSeekBar.Max = max;
            anecedotalSeekBar.Progress = min;
            anecedotalSeekBar.Max = max;

            if (!mircrophoneAvailable)
            {
                recordButton.Visibility = ViewStates.Gone;
                stopButton.Visibility = ViewStates.Gone;
            }
            else
            {
                recordButton.Visibility = ViewStates.Visible;
                stopButton.Visibility = ViewStates.Gone;
            }

            // Labels start as N/A to match the bars' starting position of 0.
            rythm.Text = "N/A";
            tone.Text = "N/A";
            speed.Text = "N/A";
            volume.Text = "N/A";
            anecedotal.Text = "N/A";

            var fragment =
                TargetDataFragment.NewInstance(target.LastResponse, target.CurrentPromptDelay.ToString(), true, true);

            LoadChildFragment(fragment, Resource.Id.dataframe, "dataframe");

            // The request is asynchronous; if recording is attempted before permission is granted,
            // any exception from the recorder is caught in StartRecording, which restores the
            // Record button.
            if (!HasMicPermissions())
            {
                string[] permissions = { Android.Manifest.Permission.RecordAudio };
                ActivityCompat.RequestPermissions(Activity, permissions, REQUEST_MICROPHONE);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_targetechoic, container, false);
            Initialize(view);
            recordButton = view.FindViewById<Button>(Resource.Id.btnEchoicRecord);
            stopButton = view.FindViewById<Button>(Resource.Id.btnEchoicStop);
            saveButton = view.FindViewById<Button>(Resource.Id.btnEchoicSave);
            rythm = view.FindViewById<TextView>(Resource.Id.labRythm);
            rythmSeekBar = view.FindViewById<SeekBar>(Resource.Id.seekBarRythm);
            tone = view.FindViewById<TextView>(Resource.Id.labTone);
            toneSeekBar = view.FindViewById<SeekBar>(Resource.Id.seekBarTone);
            speed = view.FindViewById<TextView>(Resource.Id.labSpeed);
            speedSeekBar = view.FindViewById<SeekBar>(Resource.Id.seekBarSpeed);
            volume = view.FindViewById<TextView>(Resource.Id.lblVolume);
            volumeSeekBar = view.FindViewById<SeekBar>(Resource.Id.seekBarVolume);
            anecedotal = view.FindViewById<TextView>(Resource.Id.labAnecdotal);
            anecedotalSeekBar = view.FindViewById<SeekBar>(Resource.Id.seekBarAnecdotal);
            stopButton.TransformationMethod = null;
            saveButton.TransformationMethod = null;

            return view;
        }
        #endregion

        public static TargetEchoicFragment NewInstance()
        {
            var fragment = new TargetEchoicFragment();
            return fragment;
        }

        /// <summary>
        /// Maps a bar position to a score: 0 gives null (not applicable), 1 gives 0, 2 gives 0.5
        /// and 3 gives 1, and any other value also gives null. The int Progress converts to float,
        /// so the whole-number cases match exactly.
        /// </summary>
        Nullable<float> ToEchoicScore(float progress)
        {
            switch (progress)
            {
                case 0:
                    return null;
                case 1:
                    return (0);
                case 2:
                    return ((float) 0.5);
                case 3:
                    return (1);
            }

            return null;
        }

        void StartRecordClick(object sender, EventArgs e)
        {
            StartRecording();
        }

        void StopRecordClick(object sender, EventArgs e)
        {
            StopRecording();
        }

        void SaveButtonClick(object sender, EventArgs e)
        {
            SessionKind sesKind = TeachingService.Instance.SessionMode;
            var user = TeachingService.Instance.User;
            var student = TeachingService.Instance.Student;

            // The five scores are positional, passed as volume, anecdotal, tone, speed, rhythm;
            // reordering them here would move values between constructor parameters.
            var recordCommand = new RecordEchoic(
                target.TargetId,
                user.PortalUserId, 
                Guid.Empty,
                ToEchoicScore(volumeSeekBar.Progress),
                ToEchoicScore(anecedotalSeekBar.Progress),
                ToEchoicScore(toneSeekBar.Progress),
                ToEchoicScore(speedSeekBar.Progress),
                ToEchoicScore(rythmSeekBar.Progress), 
                sesKind,
                student.TimeZoneOffset);

            // The sound is attached before ScoreTarget so the command carries the audio when it is
            // scored.
            SaveRecording(recordCommand);

            TeachingService.Instance.ScoreTarget(recordCommand, true);
        }

        private void SaveRecording(RecordEchoic recordEchoic)
        {
            // Stopping first closes the file so the bytes read below are complete. If no recording
            // ever started, audioFilePath is null, File.Exists returns false and an empty array is
            // attached.
            StopRecording();
            byte[] data = new byte[0];
            if (File.Exists(audioFilePath))
            {
                data = System.IO.File.ReadAllBytes(audioFilePath);
            }
            
            recordEchoic.AttachSound(data);
        }

        void StopRecording()
        {
            // With no active recorder this does nothing, so OnPause and SaveRecording can call it
            // whether or not a recording is running.
            if (recorder != null)
            {
                stopButton.Visibility = ViewStates.Gone;
                recordButton.Visibility = ViewStates.Visible;
                try { recorder.Stop(); }
                catch (Exception) { File.Delete(audioFilePath); } // nothing was recorded yet, so the file is not playable
                // Release frees the native recorder, and clearing the field makes the next
                // StartRecording build a new one.
                recorder.Release();
                recorder.Dispose();
                recorder = null;
            }
        }

        void StartRecording()
        {
            if (mircrophoneAvailable)
            {
                stopButton.Visibility = ViewStates.Visible;
                recordButton.Visibility = ViewStates.Gone;

                try
                {
                    // Check to see if the directory exists
                    // and create it if it doesn't
                    if (!Directory.Exists(tmpdir))
                    {
                        Directory.CreateDirectory(tmpdir);
                    }

                    // Create the file path
                    audioFilePath = Path.Combine(tmpdir, fileName);
                    // Reset returns an existing recorder to its idle state so it can be configured
                    // again.
                    if (recorder == null)
                    {
                        recorder = new MediaRecorder();
                    }
                    else
                    {
                        recorder.Reset();
                    }

                    // Start recording the file
                    recorder.SetAudioSource(AudioSource.Mic);
                    // MediaRecorder needs this order: audio source before output format, encoder
                    // and output file after the format, and Prepare before Start. The settings
                    // give mono AAC at 44.1 kHz in an MPEG-4 container, which matches the .m4a
                    // name.
                    recorder.SetOutputFormat(OutputFormat.Mpeg4);
                    recorder.SetAudioChannels(1);
                    recorder.SetAudioSamplingRate(44100);
                    recorder.SetAudioEncoder(AudioEncoder.Aac);
                    recorder.SetOutputFile(audioFilePath);
                    recorder.Prepare();
                    recorder.Start();
                }
                catch (System.Exception ex)
                {
                    // On any setup failure the stack trace goes to the console, the partly
                    // configured recorder is released and the Record button returns, so another
                    // attempt can start from scratch.
                    System.Console.WriteLine(ex.StackTrace);
                    recorder?.Release();
                    recorder = null;
                    stopButton.Visibility = ViewStates.Gone;
                    recordButton.Visibility = ViewStates.Visible;
                }
            }
        }

        void SliderChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            string progressValue = "";

            var activeSeekBar = (SeekBar) sender;
            var activeSeekBarId = activeSeekBar.Id;

            // Progress changes made in code report FromUser as false and leave the labels
            // unchanged.
            if (e.FromUser)
            {
                var score = ToEchoicScore(e.Progress);
                if (!score.HasValue)
                {
                    progressValue = "N/A";
                }
                else
                {
                    // The score is formatted with the current culture, so 0.5 may appear as 0,5 on
                    // some devices.
                    progressValue = score.ToString();
                }

                // The bar's resource id picks the label to update; any other id is ignored.
                switch (activeSeekBarId)
                {
                    case Resource.Id.seekBarRythm:
                        rythm.Text = progressValue;
                        break;
                    case Resource.Id.seekBarTone:
                        tone.Text = progressValue;
                        break;
                    case Resource.Id.seekBarSpeed:
                        speed.Text = progressValue;
                        break;
                    case Resource.Id.seekBarVolume:
                        volume.Text = progressValue;
                        break;
                    case Resource.Id.seekBarAnecdotal:
                        anecedotal.Text = progressValue;
                        break;
                }
            }
        }

        public override void OnResume()
        {
            // Every handler attached here is removed in OnPause, so each is subscribed at most
            // once while the fragment is in the foreground.
            base.OnResume();
            toneSeekBar.ProgressChanged += SliderChanged;
            speedSeekBar.ProgressChanged += SliderChanged;
            rythmSeekBar.ProgressChanged += SliderChanged;
            volumeSeekBar.ProgressChanged += SliderChanged;
            anecedotalSeekBar.ProgressChanged += SliderChanged;
            stopButton.Click += StopRecordClick;
            recordButton.Click += StartRecordClick;
            saveButton.Click += SaveButtonClick;
        }

        public override void OnPause()
        {
            base.OnPause();
            // A recording in progress ends when the fragment leaves the foreground, freeing the
            // microphone; the file keeps what was written unless stopping fails and deletes it.
            StopRecording();
            if (toneSeekBar != null)
            {
                toneSeekBar.ProgressChanged -= SliderChanged;
            }

            if (speedSeekBar != null)
            {
                speedSeekBar.ProgressChanged -= SliderChanged;
            }

            if (rythmSeekBar != null)
            {
                rythmSeekBar.ProgressChanged -= SliderChanged;
            }

            if (volumeSeekBar != null)
            {
                volumeSeekBar.ProgressChanged -= SliderChanged;
            }

            if (anecedotalSeekBar != null)
            {
                anecedotalSeekBar.ProgressChanged -= SliderChanged;
            }

            if (stopButton != null)
            {
                stopButton.Click -= StopRecordClick;
            }

            if (recordButton != null)
            {
                recordButton.Click -= StartRecordClick;
            }

            if (saveButton != null)
            {
                saveButton.Click -= SaveButtonClick;
            }
        }

        public override void OnDestroy()
        {
            // The recorder is not handled here because OnPause, which runs before OnDestroy, has
            // already released it.
            rythm.NullSafeDispose();
            rythmSeekBar.NullSafeDispose();
            tone.NullSafeDispose();
            toneSeekBar.NullSafeDispose();
            speed.NullSafeDispose();
            speedSeekBar.NullSafeDispose();
            volume.NullSafeDispose();
            volumeSeekBar.NullSafeDispose();
            anecedotal.NullSafeDispose();
            anecedotalSeekBar.NullSafeDispose();
            saveButton.NullSafeDispose();
            recordButton.NullSafeDispose();
            stopButton.NullSafeDispose();
            rythm = null;
            rythmSeekBar = null;
            tone = null;
            toneSeekBar = null;
            speed = null;
            speedSeekBar = null;
            volume = null;
            volumeSeekBar = null;
            anecedotal = null;
            anecedotalSeekBar = null;
            saveButton = null;
            recordButton = null;
            stopButton = null;
            base.OnDestroy();
            Dispose();
        }

        private bool HasMicPermissions()
        {
            // True only when RecordAudio has been granted for the activity.
            return ContextCompat.CheckSelfPermission(Activity, Android.Manifest.Permission.RecordAudio) == Permission.Granted;
        }
    }
}
