# Stand-in for a mail server. Mono 6.8's SmtpClient ignores web.config's pickup-directory delivery and always
# sends over SMTP, so this takes each mail on 127.0.0.1:PORT with Python's own SMTP server and writes it as an
# .eml file into the pickup folder, as the pickup delivery would.  Usage: python3 mailsink.py PORT FOLDER
import asyncore, os, smtpd, sys, uuid, warnings

warnings.simplefilter("ignore", DeprecationWarning)


class Sink(smtpd.SMTPServer):
    def process_message(self, peer, mailfrom, rcpttos, data, **kwargs):
        with open(os.path.join(sys.argv[2], uuid.uuid4().hex + ".eml"), "wb") as f:
            f.write(data.replace(b"\n", b"\r\n"))


os.makedirs(sys.argv[2], exist_ok=True)
Sink(("127.0.0.1", int(sys.argv[1])), None, decode_data=False)
asyncore.loop()
