/*
 * Packs the data folder's .ini, .xml and mining_events*.txt files into a 7z archive and mails it
 * as an attachment over SMTP with SSL, either on the calling thread or on a BackgroundWorker.
 * SBFeedbackManager fixes the data folder once, as the DEFAULT_GAME_NAME folder under the user's
 * Personal folder, and hands it to a new FeedbackWorker on each submit. The worker builds the
 * archive, sends the mail, then deletes the archive, and deletes the mining event files only when
 * the mail carried the archive. The asynchronous path sets a busy flag that the worker's
 * completion handler clears, and IsBusy reports that flag.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.ComponentModel;

using SBTools;

namespace BravaFen.Feedback {
    internal class SBFeedbackManager {

        private string                              m_gameDataPath;
        private BackgroundWorker                    m_worker;
        private FeedbackWorker                      m_feedback;
        /// <summary>
        /// Set just before RunWorkerAsync and cleared in WorkComplete; the synchronous
        /// SubmitFeedback never changes it.
        /// </summary>
        private bool                                m_bIsBusy = false;

        /// <summary>
        /// Holds only what a caller assigns through Instance; the constructor does not set it, so
        /// it stays null until something assigns one.
        /// </summary>
        private static SBFeedbackManager            m_instance = null;

        internal SBFeedbackManager() {
            m_gameDataPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal), GSMainForm.DEFAULT_GAME_NAME);
        }

        static internal SBFeedbackManager Instance { get => m_instance; set => m_instance = value; }

        /// <summary>
        /// Holds the state of one submission: the archive path and the mining event files that
        /// cleanup may delete.
        /// </summary>
        private class FeedbackWorker {
            private string                              m_gameDataPath;
            private string                              m_archiveFile;
            private List<string>                        m_aMiningEventFiles;
            /// <summary>
            /// Becomes true only when Send returns with the archive attached, and it gates deletion
            /// of the mining event files in DoCleanup.
            /// </summary>
            private bool                                m_bCleanMiningFiles = false;

            internal FeedbackWorker(string _dataPath) {
                m_gameDataPath = _dataPath;
            }

            /// <summary>
            /// The mail is sent even when archiving fails, with the error code in hex added to the
            /// body instead of the attachment. Mining event files are deleted only after a send with
            /// the archive attached succeeds, so a failed send or archive keeps them. Exceptions
            /// from sending are swallowed.
            /// </summary>
            internal void SubmitFeedback() {
                // The archive is written inside the data folder itself; its name matches none of
                // the *.ini, *.xml or mining_events*.txt patterns, so the archive never packs
                // itself.
                m_archiveFile = Path.Combine(m_gameDataPath, "game_data.7z");
                MWRESULT archiveResult = CreateGameDataArchive(m_archiveFile, out m_aMiningEventFiles);


                System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage();
                try {
                    System.Net.Mail.Attachment data = null;
                    mail.From = new System.Net.Mail.MailAddress("feedback.sender@mail.example");
                    mail.To.Add("feedback.receiver@mail.example");
                    mail.Subject = "DEMO_IMPROVEMENT_MAIL";
                    mail.Body = "DEMO_IMPROVEMENT_MAIL";
                    if (archiveResult != MWRESULT.NOERROR) {
                        // The "X" format on an enum prints its underlying value in hex, so a
                        // result whose value is 26 appends "FAILED gamedata ERR 1A".
                        mail.Body = mail.Body + string.Format(System.Globalization.CultureInfo.InvariantCulture, "\nFAILED gamedata ERR {0:X}", archiveResult);
                    }
                    else {
                        data = new System.Net.Mail.Attachment(m_archiveFile);
                        mail.Attachments.Add(data);
                    }
                    System.Net.Mail.SmtpClient smtpServer = new System.Net.Mail.SmtpClient("smtp.gmail.com");
                    smtpServer.Port = 587;
                    smtpServer.Credentials = new System.Net.NetworkCredential("feedback.sender@mail.example", "SMTP_PASSWORD");
                    smtpServer.EnableSsl = true;
                    smtpServer.Send(mail);
                    m_bCleanMiningFiles = (data != null);
                } catch (Exception) {
                    //Error occured
                } finally {
                    // Releases the attachment, so the archive can be deleted.
                    mail.Dispose();
                }
                // Runs whether or not Send threw, so the archive file is removed in every case
                // that reaches this line.
                DoCleanup();
            }

            /// <summary>
            /// Runs on a thread-pool thread; anything thrown before the send's try block, such as
            /// by Directory.GetFiles, ends up in the completion args, and WorkComplete only clears
            /// the busy flag.
            /// </summary>
            internal void DoWork(object _sender, DoWorkEventArgs e) {
                SubmitFeedback();
            }
            
            /// <summary>
            /// File.Delete does not throw for a file that does not exist, so this also runs safely
            /// when archiving produced no file.
            /// </summary>
            private void DoCleanup() {
                if (!string.IsNullOrEmpty(m_archiveFile)) {
                    File.Delete(m_archiveFile);
                }
                if (m_bCleanMiningFiles) {
                    foreach (string file in m_aMiningEventFiles) {
                        System.IO.File.Delete(file);
                    }
                    m_aMiningEventFiles.Clear();
                }
            }

            /// <summary>
            /// Directory.GetFiles without a SearchOption reads the top folder only, and each entry
            /// is stored under its bare file name. The mining list is returned separately so that
            /// cleanup deletes exactly the files that went into this archive.
            /// </summary>
            private MWRESULT CreateGameDataArchive(string _archiveFile, out List<string> _aMiningEventFiles) {
                List<string> aFiles = new List<string>();
                _aMiningEventFiles = new List<string>();

                aFiles.AddRange(Directory.GetFiles(m_gameDataPath, "*.ini"));
                aFiles.AddRange(Directory.GetFiles(m_gameDataPath, "*.xml"));
                _aMiningEventFiles.AddRange(Directory.GetFiles(m_gameDataPath, "mining_events*.txt"));
                // Mining files end up in both lists: they are archived like the rest, and they are
                // also remembered for deletion.
                aFiles.AddRange(_aMiningEventFiles);

                MWRESULT retVal = MWRESULT.NOERROR;
                using (SB7zManagedArchiveWriter archive = new SB7zManagedArchiveWriter()) {
                    foreach (string filePath in aFiles) {
                        FileInfo info = new FileInfo(filePath);
                        archive.AddEntry(info.Name, filePath);
                    }
                    retVal = archive.SaveArchive(_archiveFile, null, true);
                }
                return retVal;
            }

        }

        internal bool IsBusy() {
            return m_bIsBusy;
        }

        /// <summary>
        /// Each call replaces m_worker and m_feedback. IsBusy lets callers avoid starting a second
        /// submission while one is still running.
        /// </summary>
        internal void SubmitFeedbackAsync() {
            m_feedback = new FeedbackWorker(m_gameDataPath);
            m_worker = new BackgroundWorker();
            m_worker.WorkerSupportsCancellation = false;
            m_worker.DoWork += new DoWorkEventHandler(m_feedback.DoWork);
            m_worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(WorkComplete);
            m_bIsBusy = true;
            m_worker.RunWorkerAsync();
        }

        /// <summary>
        /// Blocks the caller while the archive is built and the mail is sent, and leaves the busy
        /// flag unchanged.
        /// </summary>
        internal void SubmitFeedback() {
            m_feedback = new FeedbackWorker(m_gameDataPath);
            m_feedback.SubmitFeedback();
        }

        private void WorkComplete(object _sender, RunWorkerCompletedEventArgs _args) {
            m_bIsBusy = false;
        }

    }
}
