#!/usr/bin/env bash
# Starts the AI-service stand-in and the example host together; Ctrl+C stops both.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Talrinix.Optimizely.AIAssistant.slnx
dotnet run --no-build --project stubs/AiService -- --urls http://127.0.0.1:5099 &
trap 'kill $!' EXIT
echo "Example host: http://127.0.0.1:5000  (try: curl http://127.0.0.1:5000/Api/Test)"
echo "SEO manager:  http://127.0.0.1:5000/example-sign-in?user=alice&roles=SeoManagers"
echo "TinyMCE:      http://127.0.0.1:5000/example-sign-in?user=ed&roles=WebEditors&returnUrl=/example-tinymce?id=14"
dotnet run --no-build --project stubs/ExampleHost -- --urls http://127.0.0.1:5000
